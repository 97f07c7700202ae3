/*
 * Only holds an Inspector-assigned array of the player body's polygon colliders.
 */
using UnityEngine;

public class PlayerBodyControl : MonoBehaviour
{
    [Header("Colliders")]
    public PolygonCollider2D[] colliders;
}
