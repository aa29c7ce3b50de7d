/*
 * Animates a crack that opens by itself 5 to 10 seconds after start. The camera shakes, the line
 * stretches vertically, and the object slides 1 unit right and then starts its particles.
 * CloseCrack slides it back 1 unit and stops them.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CrackController : MonoBehaviour {
	float duracion = 1.5f;
	public ParticleSystem _particulas;
	public Transform front;
	public Transform line;

	IEnumerator Start(){
		yield return new WaitForSeconds(Random.Range(5f, 10f));
		OpenCrack();
	}

	public void OpenCrack(){
		// All timings derive from duracion: a 3.75 s shake, a 2.25 s stretch and a 3 s slide.
		CameraController.instance.Shake(duracion * 2.5f);
		line.DOScaleY(9f, duracion * 1.5f);
		transform.DOMoveX(transform.position.x + 1f, duracion * 2f).OnComplete(MoveTransform);
	}

	void MoveTransform(){
		_particulas.Play();
	}

	public void CloseCrack(){
		transform.DOMoveX(transform.position.x - 1f, duracion * 2f).OnComplete(CloseFinal);
	}

	void CloseFinal(){
		_particulas.Stop();
	}

	void StopParticles(){
		_particulas.Stop();
	}

	void Update(){

	}
}
