/*
 * Moves one shared particle effect to a target point, with depth fixed at position_z, and plays it
 * there; Execute relies on Start having cached the particle system.
 */
using UnityEngine;

public class ControlParticles : MonoBehaviour
{
    public static ControlParticles instance;
    private ParticleSystem _system;
    private float position_z = -5;
    private void Awake()
    {
        if (instance)
        {
            if(instance != this)
            {
                // Any later copy removes itself, so instance keeps the first one.
                Destroy(gameObject);
            }
        }
        else
        {
            instance = this;
        }
    }
    void Start()
    {
        _system = GetComponent<ParticleSystem>();
    }

    public void Execute(Vector3 pos_objetivo)
    {
        // The target's own z is discarded.
        pos_objetivo.z = position_z;
        transform.position = pos_objetivo;
        _system.Play();
    }
}
