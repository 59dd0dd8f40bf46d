/*
 * List and camera helpers: Pop removes and returns the last element, and the camera pair measures
 * how far one screen pixel reaches in world space.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ExtensionMethods
{
    public static class ListExtensions {
        public static T Pop<T>(this List<T> theList) {
            // Null or empty lists give default(T) instead of throwing.
            if ((theList == null) || (theList.Count == 0))
                return default(T);
            T copy = theList[theList.Count-1];
            theList.RemoveAt(theList.Count-1);
            return copy;
        }
    }

    public static class CameraExtensions {
        public static float UnitsPerPixel (this Camera cam) {
            //World Units per Pixels
            Vector3 a = cam.ScreenToWorldPoint(Vector3.zero);
            Vector3 b = cam.ScreenToWorldPoint(Vector3.right);
            return Vector3.Distance(a,b);
        }
            
        public static float PixelsPerUnit (this Camera cam) {
            // Reciprocal, e.g. 0.01 units per pixel gives 100 pixels per unit.
            return 1f / cam.UnitsPerPixel();
        }
    }
}
