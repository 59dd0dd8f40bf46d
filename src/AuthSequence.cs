using UnityEngine;

public class AuthSequence : MonoBehaviour
{
    //*** vars & components
    //*** events & actions
    //*** properties & getters

    public void Destroy()
    {
        // Removes the whole GameObject and every component on it, not just this one.
        Destroy(gameObject);
    }
}
