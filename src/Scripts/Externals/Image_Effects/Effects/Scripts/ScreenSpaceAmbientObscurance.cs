/*
 * Declares Grading with two values, None as zero and Grade one.
 */
using UnityEngine;

public enum Grading
{
    None = 0,
    Grade = 1,
}
