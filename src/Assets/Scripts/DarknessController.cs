/*
 * Drives a dissolve threshold on this mesh's material from the x scale of referencia. Scale 0
 * gives 0.0125 and scale max gives 0.6, so scale 5 with max 10 gives about 0.306. The mesh is
 * hidden once the threshold reaches its maximum.
 */
using UnityEngine;
using DG.Tweening;

public class DarknessController : MonoBehaviour {
	public Transform referencia;

	MeshRenderer _renderer;

	float dissolve;
	float max_dissolve = 0.6f;
	public float max = 10f;
	float min_dissolve = 0.0125f;

    public bool activado = true;

	// Use this for initialization
	void Start () {
		_renderer = GetComponent<MeshRenderer>();
		dissolve = min_dissolve;
	}

    /// <summary>
    /// Stops following referencia and tweens the threshold up to 1 over 20 seconds, after which
    /// Update hides the mesh.
    /// </summary>
    public void DesactivarDarkness()
    {
        activado = false;
        max_dissolve = 1f;

        DOTween.To(() => dissolve, x => dissolve = x, max_dissolve, 20f);
    }
	
	// Update is called once per frame
	void Update () {
        if (activado)
        {
            dissolve = Mathf.Lerp(min_dissolve, max_dissolve, referencia.localScale.x / max);
		}

		if(_renderer.enabled){
			if(dissolve >= max_dissolve){
				_renderer.enabled = false;
			}else{
				_renderer.material.SetFloat("_Threshold", dissolve);
			}
		}else{
			if(dissolve < max_dissolve){
                _renderer.enabled = enabled;
			}
		}
	}
}
