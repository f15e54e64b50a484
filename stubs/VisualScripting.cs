// Stand-in for Unity Visual Scripting (Unity.VisualScripting): only the GetComponent<T>() extension
// on UnityEngine.Object, for a GameObject or a component.
using UnityEngine;

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T GetComponent<T>(this Object uo)
        {
            return uo is GameObject gameObject ? gameObject.GetComponent<T>() : ((Component)uo).GetComponent<T>();
        }
    }
}
