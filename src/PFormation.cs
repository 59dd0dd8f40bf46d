/*
 * Formation entry of a team: a fixed server id, a state string and a display label such as
 * "4-3-3". The class translates between the Formations enum, those labels and the server id
 * strings through four separate switch tables, which have to list the same seven formations in
 * agreement; each table logs an error and returns its own fallback for anything it does not know.
 */
using System;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.Analytics;

[Serializable]
public class PFormation {

	public string id;
	public string state;
	public string text;

	/// <summary>
	/// Builds an entry from the enum: id from FormationToId, state as the enum name, text from
	/// ToDescription. The formation and formationId getters read text back, so they recognise the
	/// result only if the description is one of the seven labels.
	/// </summary>
	public static PFormation Instantiate (Formations formation, FormationState state) {
		return new PFormation
		{
			id = FormationToId(formation),
			state = state.ToString(),
			text = formation.ToDescription()
		};
	}

	public FormationState stateEnum {
		get {
			// Anything TryParse rejects, including null, logs an error and reads as unavailable.
			FormationState? parsed = EnumsHelper.TryParse<FormationState>(state);
			if (parsed == null) {
                Debug.LogError("Unable to parse formation state: " + state);
                return FormationState.unavailable;
            }
            return (FormationState)parsed;
		}

		set {
			state = value.ToString ();
		}
	}
        
	/// <summary>
	/// Read from text, not id; an unknown or null label logs an error and yields F541.
	/// </summary>
	public Formations formation {
		get {
            switch(text)
            {
                case "4-3-3": return Formations.F433;
                case "4-4-2": return Formations.F442;
                case "3-5-2": return Formations.F352;
                case "4-5-1": return Formations.F451;
                case "3-4-3": return Formations.F343;
                case "5-4-1": return Formations.F541;
                case "5-3-2": return Formations.F532;
            }
            Debug.LogError("Unable to parse formation: " + text);
            return Formations.F541;
        }
	}

    //This allows a flexible way to handle the formations with out having to use the new py/db values setup in the next release
    public string formationId
    {
        // Derived from text, not from the id field, returning an empty string for an unknown
        // label.
        get
        {
            switch(text)
            {
                case "4-3-3": return "qpbinoga3ic5rdigqbdz";
                case "4-4-2": return "rw8howiuq4en198c2a89";
                case "3-5-2": return "ne4en17x3mueh8pu56fl";
                case "4-5-1": return "qtyam78itjas4a083qg0";
                case "3-4-3": return "pha1bhi1n4p3gw66c84y";
                case "5-4-1": return "d0zwiwz6w2kld14j8j3s";
                case "5-3-2": return "nwj2n3i7ld0015mm8bve";
            }
            Debug.LogError("Unable to parse formation: " + text);
            return string.Empty;
        }
    }

	/// <summary>
	/// Reverse of FormationToId; an unknown id logs an error and yields F442.
	/// </summary>
	public static Formations IdToFormation (string id) {
		switch (id) {

			case "qpbinoga3ic5rdigqbdz":
				return Formations.F433;
			case "rw8howiuq4en198c2a89":
				return Formations.F442;
			case "ne4en17x3mueh8pu56fl":
				return Formations.F352;
			case "qtyam78itjas4a083qg0":
				return Formations.F451;
			case "pha1bhi1n4p3gw66c84y":
				return Formations.F343;
		    case "d0zwiwz6w2kld14j8j3s":
                return Formations.F541;
            case "nwj2n3i7ld0015mm8bve":
                return Formations.F532;
        }

		Debug.LogError ("Unable to parse formation: " + id);
		return Formations.F442;
	}

    public static string FormationToId (Formations formation) {
        switch (formation)
        {
            case Formations.F433:
                return "qpbinoga3ic5rdigqbdz";
            case Formations.F442:
                return "rw8howiuq4en198c2a89";
            case Formations.F352:
                return "ne4en17x3mueh8pu56fl";
            case Formations.F451:
                return "qtyam78itjas4a083qg0";
            case Formations.F343:
                return "pha1bhi1n4p3gw66c84y";
            case Formations.F541:
                return "d0zwiwz6w2kld14j8j3s";
            case Formations.F532:
                return "nwj2n3i7ld0015mm8bve";
        }
        Debug.LogError("Unable to parse formation to id: " + formation);
        // Unlisted values fall back to the id of F433.
        return "qpbinoga3ic5rdigqbdz";
    }
}
