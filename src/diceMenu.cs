using UnityEngine;
using System;

/// <summary>
/// The coin menu. Its buttons are children tagged "diceMenu"; the scene sends their clicks to demo.
/// </summary>
public class diceMenu : MonoBehaviour
{
    public void showMenu(Vector3 screenPoint, bool frozen)
    {
        gameObject.SetActiveRecursively(true);
        transform.position = Camera.main.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 25));
        GameObject.Find("freezeBtn").GetComponent<TextMesh>().text = frozen ? "Unfreeze" : "Freeze";
    }

    public void hideMenu()
    {
        gameObject.SetActiveRecursively(false);
    }

    public bool isActive()
    {
        return gameObject.active;
    }
}
