/*
 * Tracks one zone. On Start it collects the PuertaGlobal components among its direct children, and
 * in the overworld it reapplies a zone already marked complete in ValoresGlobales without
 * animation. VerificarSiAbrir checks those doors against the saved door states. When all are open
 * it marks the zone complete and, if there is anything to show, runs OpenZone. OpenZone pans and
 * zooms the camera to the centre of the affected objects, moves the elements, opens the extra
 * doors one by one, then records this zone as current_zone.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ControlZona : MonoBehaviour {
    [HideInInspector]
    public int id_zona;

	public MoveOnCompletedZone[] elementos;
	public PuertaGlobal[] puertas_a_abrir_luego_de_evento;

	public PuertaGlobal[] puertas_de_la_zona;

	public static ControlZona current_zone;
	public bool showing_opened_zone = false;

    private void Awake()
    {
        // The id comes from the last character of the object name only, so a name ending in 3
        // gives 3 and only ids 0 to 9 fit; a non-digit ending makes int.Parse throw.
        id_zona = int.Parse(gameObject.name.Substring(gameObject.name.Length - 1));
    }

    void Start () {
		// Two passes: the first counts door children to size the array, the second fills it in
		// child order.
		int cantidad_puertas = 0;
		for(int i = 0;i<transform.childCount;i++){
			if(transform.GetChild(i).GetComponent<PuertaGlobal>()){
				cantidad_puertas++;
			}
		}
		puertas_de_la_zona = new PuertaGlobal[cantidad_puertas];
		int cursor = 0;
		for(int i =0;i < transform.childCount;i++){
			if(transform.GetChild(i).GetComponent<PuertaGlobal>()){
				puertas_de_la_zona[cursor] = transform.GetChild(i).GetComponent<PuertaGlobal>();
				cursor++;
			}
		}
		if(ValoresGlobales.instance.current_scene_type == Initializer.type.overworld && ValoresGlobales.instance.zonas_estado[id_zona] == 1){
			SetZone();
		}
	}

	public bool VerificarSiAbrir(){
		bool todas_puertas_abiertas = true;
		foreach(PuertaGlobal puerta in puertas_de_la_zona){
            // A state of 0 counts as closed and any other value as open; a zone with no door
            // children passes the check at once.
            if (ValoresGlobales.instance.puertas_estado[puerta.id_puerta] == 0){
                todas_puertas_abiertas = false;
                break;
            }
		}
		if(todas_puertas_abiertas){
            ValoresGlobales.instance.zonas_estado[id_zona] = 1;
            if (elementos.Length > 0 || puertas_a_abrir_luego_de_evento.Length > 0)
            {
                StartCoroutine("OpenZone");
            }
			return true;
		}

		// Camera follow is resumed here only on the still-closed path; the opening path leaves the
		// camera to OpenZone.
		CameraController.instance.ResumeFollow();
		return false;
	}

	void SetZone(){
		foreach(PuertaGlobal puerta in puertas_a_abrir_luego_de_evento){
			puerta.Abrir();
		}
		foreach(MoveOnCompletedZone element_to_move in elementos){
			element_to_move.SetElement();
		}
	}

	IEnumerator OpenZone(){
		Camera _camera = Controlador.instance.main_camera;
		_camera.DOOrthoSize(18f, 3f);

		Vector3 middle_point = GetMiddlePoint();
		middle_point.z = _camera.transform.position.z;

		// Duration is one eighth of the pan distance, so 16 units gives 2 seconds; a zero distance
		// falls back to 1 second.
		float duracion_cambio_camara = Vector3.Distance(_camera.transform.position, middle_point) * 0.125f;
		duracion_cambio_camara = duracion_cambio_camara <= 0 ? 1f : duracion_cambio_camara;

		_camera.transform.DOMove(middle_point, duracion_cambio_camara).SetEase(Ease.InOutQuart);

		showing_opened_zone = true;
		yield return new WaitForSeconds(duracion_cambio_camara);
		// Each element gets a 0.25 s stagger, and each extra door waits 3 s before the next one
		// opens.
		foreach(MoveOnCompletedZone elemento in elementos){
			float tiempo_espera = 0.25f;
			elemento.Move(tiempo_espera);
			yield return new WaitForSeconds(tiempo_espera);
		}
		foreach(PuertaGlobal puerta in puertas_a_abrir_luego_de_evento){
			float tiempo_espera = 3f;
			puerta.Abrir();
			yield return new WaitForSeconds(tiempo_espera);
		}
		yield return new WaitForSeconds(0.5f);
		AudioController.instance.PlayRandomCompletedZoneClip();
		yield return new WaitForSeconds(0.5f);
		showing_opened_zone = false;
		current_zone = this;
	}

	public Vector3 GetMiddlePoint(){
		Vector3 calculated_middle = new Vector3();
		for(int i = 0;i<elementos.Length;i++){
			calculated_middle += elementos[i].transform.position;
		}
		for(int i = 0;i<puertas_a_abrir_luego_de_evento.Length;i++){
			calculated_middle += puertas_a_abrir_luego_de_evento[i].transform.position;
		}
		// Plain average of all positions; VerificarSiAbrir starts OpenZone only when at least one
		// array is non-empty, so on that path the divisor is above zero.
		calculated_middle /= (elementos.Length + puertas_a_abrir_luego_de_evento.Length);
		return calculated_middle;
	}
}
