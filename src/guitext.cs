using UnityEngine;
using System;

/// <summary>
/// The text shown on screen: total, put on this object's TextMesh every frame.
/// </summary>
public class guitext : MonoBehaviour
{
    static public string total = String.Empty;

    void Update()
    {
        GetComponent<TextMesh>().text = total;
    }
}
