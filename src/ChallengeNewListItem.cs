/*
 * List entry that stores a callback and runs it when clicked.
 */
using System;
using UnityEngine;

public class ChallengeNewListItem : MonoBehaviour
{   
    private Action onClick;

    public void Insitialise(Action onClick)
    {
        this.onClick = onClick;
    }

    public void Clicked()
    {
        onClick();
    }
}
