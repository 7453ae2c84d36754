/*
 * Names three coordinate axes with fixed numeric values: X is 0, Y is 1, Z is 2.
 */
using UnityEngine;

public enum ConstraintAxis
{
    X = 0,
    Y = 1,
    Z = 2
}
