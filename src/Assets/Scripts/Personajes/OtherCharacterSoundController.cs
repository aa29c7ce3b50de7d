/*
 * Plays a looping 3D movement sound whose volume follows how far the object moved along one axis
 * since the last frame, routed through AudioController's master mixer.
 */
using UnityEngine;

public class OtherCharacterSoundController : MonoBehaviour
{
    public AudioClip move_clip;
    AudioSource _source;

    public bool is_normal_player;

    float last_position_x, last_position_y;

    float multiplier = 10;

    bool last_movement_was_horizontal;

    // Use this for initialization
    void Start()
    {
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
        _source.spatialBlend = 1;
        _source.loop = true;
        _source.clip = move_clip;
        _source.volume = 0;
        _source.Play();

        last_position_x = transform.position.x;
        last_position_y = transform.position.y;
    }

    // Update is called once per frame
    void Update()
    {
        float distance;

        // Only one axis is measured per frame. A frame with no movement on it switches the check
        // to the other axis for the next frame.
        if (last_movement_was_horizontal)
        {
            distance = Mathf.Abs(transform.position.x - last_position_x);

            if (distance == 0)
            {
                last_movement_was_horizontal = false;
            }
        }
        else
        {
            distance = Mathf.Abs(transform.position.y - last_position_y);

            if (distance == 0)
            {
                last_movement_was_horizontal = true;
            }
        }

        last_position_x = transform.position.x;
        last_position_y = transform.position.y;

        // Volume is 10 times the per-frame distance, e.g. 0.05 units gives 0.5. This makes it
        // frame-rate dependent, and AudioSource clamps values above 1.
        _source.volume = distance * multiplier;
    }
}
