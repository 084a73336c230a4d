/*
 * Three directions, Left, Right and Top, numbered from zero in declaration order.
 */
using UnityEngine;

public enum Direction
{
    Left = 0,
    Right,
    Top,
}
