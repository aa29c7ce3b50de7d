/*
 * Keeps a single particle-burst object in instance. Execute moves it to a position and plays its
 * system, which is fetched in Start, so Execute needs Start to have run first.
 */
using UnityEngine;

public class Particles : MonoBehaviour
{
    public static Particles instance;

    ParticleSystem _system;

    void Awake()
    {
        // A second copy destroys its whole GameObject and keeps the first instance.
        if (instance)
        {
            if (instance != this)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            instance = this;
        }
    }
    public void Execute(Vector3 position)
    {
        transform.position = position;
        _system.Play();
    }

	// Use this for initialization
	void Start ()
    {
        _system = GetComponent<ParticleSystem>();
    }
}
