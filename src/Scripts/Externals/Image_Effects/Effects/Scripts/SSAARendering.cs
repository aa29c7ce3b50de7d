/*
 * Declares SampleCount, whose values equal the counts three through six.
 */
using UnityEngine;
using UnityEngine.Rendering;

public enum SampleCount
{
    Three = 3,
    Four = 4,
    Five = 5,
    Six = 6,
}
