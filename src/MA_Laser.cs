/*
 * Moves up 10 units a second and destroys itself above y 7; touching an object whose name starts
 * with "Enemy(", as clones made by Instantiate are named, destroys both.
 */
using System;
using UnityEngine;

public class MA_Laser : MonoBehaviour
{
    private Transform trans;

    private void Awake()
    {
        useGUILayout = false;

        trans = transform;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.name.StartsWith("Enemy("))
        {
            Destroy(collision.gameObject);
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        var speed = 10 * Time.deltaTime;
        var pos = trans.position;
        pos.y += speed;
        trans.position = pos;

        if (trans.position.y > 7)
            Destroy(gameObject);
    }
}
