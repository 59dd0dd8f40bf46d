// Stand-in for UnityToolbag's Dispatcher: runs actions on the main thread at the next frame.
using System;
using UnityEngine;

namespace UnityToolbag
{
    public static class Dispatcher
    {
        public static void InvokeAsync(Action action) { EngineLoop.NextFrame(action); }
    }
}
