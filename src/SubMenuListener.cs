/*
 * Each frame, enables selection in this object's MenuSelect only while superMenu's current item is
 * this object's parent.
 */
using UnityEngine;
using Whale;

public class SubMenuListener : MonoBehaviour
{
    public MenuSelect superMenu;

    void Update ()
    {
        GetComponent<MenuSelect>().selectEnabled = superMenu && superMenu.currentItem && superMenu.currentItem.gameObject == gameObject.transform.parent.gameObject;
    }
}
