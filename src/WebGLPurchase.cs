/*
 * Purchase result from the WebGL build: a success flag and an ErrorResponse.
 */
using UnityEngine;
using System;

[Serializable]
public class WebGLPurchase {

    public bool success;
    public ErrorResponse error;
}
