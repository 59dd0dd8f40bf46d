/*
 * Prize wheel data: each item's number and coin or money reward, the list wrapper, and the spin
 * response carrying the new balances, the spins left and the result.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PWheelItem {

	public string id;
	public int number;
	public int pCoins;
	public int pMoney;

}

[Serializable]
public class PWheelItems {
	
	public List<PWheelItem> pWheelItems;

}

[Serializable]
public class WheelSpinResponse {
	
	public string pClubId;
	public int pFinancialBalance;
	public int pCoinsBalance;
	public int remainingWheelSpins;
	public int wheelSpinResult;

}
