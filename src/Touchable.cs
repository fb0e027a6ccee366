/*
 * Component that stores an integer touch identifier on its object.
 */
using UnityEngine;

public class Touchable : MonoBehaviour
{
    public int touchID;
}
