/*
 * Keeps one game-state object alive across scene loads and persists it to a binary save file under
 * Application.persistentDataPath. The state covers level progress, per-object arrays for the
 * current overworld (doors, triggers, zones, switches, moved and rotated objects, tutorials) and
 * the saved options. Awake keeps the first instance, loads the file and hooks CheckSavedData to
 * scene loads. On each load, CheckSavedData uses the scene type to choose between reloading,
 * building default data, or sizing fresh arrays from the scene and saving. Object transforms are
 * stored as invariant-culture "x,y,z" strings and matched back to scene objects named "SavePos" or
 * "RotPoint" plus their array index.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using System.Globalization;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class ValoresGlobales : MonoBehaviour {

	/// <summary>
	/// Written into every save; Load discards a file whose version differs from this one or whose
	/// revision is lower than the current revision.
	/// </summary>
	private int version = 1;
	private int revision;

    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject, so this always points at
    /// the surviving object.
    /// </summary>
    public static ValoresGlobales instance;

	[Header("Estas variables se actualizan en cada nivel y se guardan en el archivo de guardado")]

	public bool is_demo;
	public int current_level; //La escena en la que estoy actualmetne
	/// <summary>
	/// Compared with current_level to tell a reload of the saved level from a new one; -1 means
	/// nothing is saved.
	/// </summary>
	public int last_saved_level; //Guardo la escena en la que estaba cuando guarde
	/// <summary>
	/// Index into puertas_estado used by ChangeStateDoor; set to -1 when new overworld data is
	/// built and to 0 on reset.
	/// </summary>
	public int id_puerta;
    public int[] global_estado;
    public Personaje.tipo_movimiento last_tipo_movimiento;
    public int[] puertas_estado;
	public int[] triggers_estado;
    public int[] zonas_estado;
    public int[] interruptores_estado;
    public int[] zonas_negativas_estado;
    public int[] tutoriales_estado;
    /// <summary>
    /// Entry i belongs to the scene object named "SavePos" + i.
    /// </summary>
    public GameSavedData.objeto_trasladado[] objetos_trasladados;
    public GameSavedData.configuracion configuracion_actual;
    /// <summary>
    /// Entry i belongs to "RotPoint" + i; its z part holds the rotation angle, not a position.
    /// </summary>
    public string[] pos_objeto_rotado;
    public int[] puertas_ya_visitadas;
    public int id_focus_point;
    /// <summary>
    /// Appended to Application.persistentDataPath to form the full save path.
    /// </summary>
    private const string URL_SAVE_DATA = "/EtherealSavedData.dat";
	/// <summary>
	/// Stays -1 until SetHoleTransition stores a value; GetNextHole only returns it.
	/// </summary>
	private int next_hole_id = -1;

	[Header ("Estados globales")]

	public bool already_checked;
	public bool has_to_create_data; //Crear un nuevo data siempre y cuando no viniera desde el menu, sino no.
	/// <summary>
	/// Set from Load in Awake and to true after DatosPorDefecto, so later scene loads take the
	/// existing-data branch.
	/// </summary>
	private bool data_already_exists; //El juego ya tenia un nivel guardado, no hay que crear data.

	[Header("Estados no guardados que se resetean en cada nivel")]
	public bool coming_from_menu; //Esto me sirve para saber cuando comenzar el juego de nuevo o continuar.
	public situacion current_situacion; //Esto me sirve solo y para controlar el final del juego.
	public Initializer.type current_scene_type;

	private bool configuracion_aplicada;

	[Header("Paletas ValoresGlobales")]

    public Color[] paleta0;
    public Color[] paleta1;
    public Color[] paleta2;
    public Color[] paleta3;
    public Color[] paleta4;
    public Color[] paleta5;

    public enum situacion
    {
        inicial,
        comenzado
    }

    public delegate void AfterCheckSaveAction();
    /// <summary>
    /// Raised only for overworld scenes, at the end of CheckSavedData, once the arrays have been
    /// loaded or rebuilt.
    /// </summary>
    public static event AfterCheckSaveAction OnAfterCheckSave;

    //---------------------
    //FUNCIONES GLOBALES
    //---------------------
    void Awake()
    {
        if (instance)
        {
			// A second copy arriving with a new scene removes itself, so the persistent first
			// instance keeps its state.
			if (instance != this)
			{
				Destroy(this.gameObject);
			}
        }
        else //Primer nivel
        {
			Cursor.visible = false;

			instance = this;
			current_level = SceneManager.GetActiveScene().buildIndex;

			// A demo skips disk loading; Save also returns at once in demo mode, so nothing is
			// written.
			if (!is_demo) 
			{	
				data_already_exists = Load ();
				// The first scene must contain an Initializer, because its current_type is read
				// without a null check.
				current_scene_type = (GameObject.FindObjectOfType<Initializer> ()).current_type;
				// Removed again in OnDestroy; duplicates never subscribe, and removing an absent
				// handler is a no-op.
				SceneManager.sceneLoaded += CheckSavedData;
			} 
			else 
			{
				has_to_create_data = true;
				SceneManager.sceneLoaded += CheckSavedData;
			}
            
            DontDestroyOnLoad (instance);
        }
    }

	void OnDestroy ()
	{
		SceneManager.sceneLoaded -= CheckSavedData;
	}

    //Funcion central que comprueba el estado del data, elige que hacer y lo ejecuta
    void CheckSavedData(Scene scene, LoadSceneMode mode)
    {
        print("### CHECK SAVED DATA ###");

		// Every scene needs an Initializer, and AudioController.instance must already exist.
		current_scene_type = (GameObject.FindObjectOfType<Initializer> ()).current_type;
		AudioController.instance.CheckMixerState();

		//Primero que nada, en el menu principal, Loadeo los DATA u opciones que se hayan seleccionado
		if (current_scene_type == Initializer.type.menu) 
		{
			// The menu only builds defaults or reapplies the saved options, then returns before
			// any level logic or the event.
			if (!data_already_exists) DatosPorDefecto();
			else Load();

			return;
		}

		//En cualquier otra escena
		//------------------------
        current_level = (SceneManager.GetActiveScene().buildIndex);
        print("CURRENT LEVEL: " + current_level);
			
        //Reviso si ya existe un data guardado
        if (data_already_exists) //Cargue un archivo anterior
        {
            print("+ data already exists!");

            // Example: saved at build index 3. Loading 3 sets comenzado and keeps the loaded
            // arrays. Loading 5 as a plain level sets inicial and returns without changes. Loading
            // 5 as an overworld calls CreateNewData, which resizes the arrays and saves.
            if (last_saved_level == current_level)
            {
				print("++ mismo nivel que ya estaba guardado");
                current_situacion = situacion.comenzado; 
            }
            else
            {
				print("++ nivel nuevo");
                current_situacion = situacion.inicial; 

                if (current_scene_type == Initializer.type.level) //Nivel nuevo normal, no hago nada
                {
					print("+++ nivel comun y corriente, no creo nueva data");
					// Returning here also skips OnAfterCheckSave, which only matters for overworld
					// scenes.
					return;
                }
                else
                if (current_scene_type == Initializer.type.limbo || current_scene_type == Initializer.type.overworld || current_scene_type == Initializer.type.ending)
                {
                    print("+++ nuevo limbo, overworld o ending, debo crear nueva data!");
                    CreateNewData();
                }                    
            }
        }
        else //No habia ningun archivo
        {
			print ("+ no habia data, tengo que crear nueva!");
			DatosPorDefecto ();
        }

		// Listeners run only after state is ready, so they can index the arrays safely.
		if (current_scene_type == Initializer.type.overworld) 
		{
			if (OnAfterCheckSave != null) 
			{
				OnAfterCheckSave ();
			}
		}
    }

	//Aviso que estamos arrancando de 0, seteo todo en 0 y guardo.
	void DatosPorDefecto()
	{
		// Acts only while global_estado is empty. After the first run it has 4 entries, so repeat
		// calls do nothing. First run example: quality 2, volume 1, tilt and antialiasing on, then
		// save.
		if (global_estado.Length == 0) //OJO AL PINO!
		{
			global_estado = new int[4];
			tutoriales_estado = new int[3];

			configuracion_actual = new GameSavedData.configuracion();
			configuracion_actual.nueva_calidad = 2;
			configuracion_actual.nuevo_volumen = 1;
			configuracion_actual.nuevo_tilt = true;
			configuracion_actual.nuevo_antialiasing = true;

			// In a menu scene neither branch of CreateNewData matches, so it just saves; an
			// OptionsMenu must then be present.
			CreateNewData();
			GameObject.FindObjectOfType<OptionsMenu>().InicializarOpciones();

			data_already_exists = true;
		}
	}

	public int GetNextHole()
	{
		return next_hole_id;
	}

	public void SetHoleTransition(int next_hole)
	{
		next_hole_id = next_hole;
	}

    void CreateNewData()
    {       

		// Each array is sized from the count of matching components in this scene, so stored
		// indices only fit the same scene's objects.
		if (current_scene_type == Initializer.type.overworld) 
		{
			id_puerta = -1;
			last_saved_level = current_level;

			PuertaGlobal[] objectsWithId = GameObject.FindObjectsOfType<PuertaGlobal> ();

			int objectsWithIdCount = 0;
			for (int i = 0; i < objectsWithId.Length; i++) 
			{
				// Doors with id -1 are not counted. Example: 5 PuertaGlobal with one at -1 give
				// length 4, which the visited and trigger arrays share.
				if(objectsWithId[i].id_puerta != -1) objectsWithIdCount += 1;
			}

			puertas_estado = new int[objectsWithIdCount];

            puertas_ya_visitadas = new int[puertas_estado.Length];

            triggers_estado = new int[puertas_estado.Length];

            zonas_estado = new int[(GameObject.FindObjectsOfType<ControlZona>()).Length];

            int path_childs_count = 0;
            // Only direct children of SelectorColoresBase that have SolidoGeneral with
            // save_last_position set are counted; they are looked up later as SavePos0..n-1.
            Transform path_parent = SelectorColoresBase.instance.transform;
            for (int i = 0; i < path_parent.childCount; i++)
            {
                if (path_parent.GetChild(i).GetComponent<SolidoGeneral>() && path_parent.GetChild(i).GetComponent<SolidoGeneral>().save_last_position)
                {
                    path_childs_count++;
                }
            }
            objetos_trasladados = new GameSavedData.objeto_trasladado[path_childs_count]; 

            pos_objeto_rotado = new string[GameObject.FindObjectsOfType<ObjetosQueRotan>().Length];

			interruptores_estado = new int[GameObject.FindObjectsOfType<Interruptor>().Length];

			zonas_negativas_estado = new int[GameObject.FindObjectsOfType<BloqueNegativo>().Length];

			last_tipo_movimiento = Personaje.instance.tipo_actual;
		} 
		else if (current_scene_type == Initializer.type.limbo || current_scene_type == Initializer.type.ending) 
		{
			puertas_estado = null;
            puertas_ya_visitadas = null;
            triggers_estado = null;
            zonas_estado = null;
            objetos_trasladados = null;
            pos_objeto_rotado = null;
			interruptores_estado = null;
			zonas_negativas_estado = null;

			last_saved_level = current_level;
		}
        
        // Save runs for every scene type that reaches this point.
        Save(); 
    }

    /// <summary>
    /// Captures the live quality, volume slider and effect toggles. Only the options inside an
    /// existing file are rewritten; with no file they stay in memory until the next Save.
    /// </summary>
    public void GuardarConfiguracionActual()
    {
        configuracion_actual = new GameSavedData.configuracion();
        configuracion_actual.nueva_calidad = QualitySettings.GetQualityLevel();
        configuracion_actual.nuevo_volumen = GameObject.FindObjectOfType<OptionsMenu>().volumeSlider.value;
        configuracion_actual.nuevo_tilt = GameObject.FindObjectOfType<TiltShift>().enabled;
        configuracion_actual.nuevo_antialiasing = GameObject.FindObjectOfType<Antialiasing>().enabled;

        if (File.Exists(Application.persistentDataPath + URL_SAVE_DATA))
        {
            FileStream file = File.Open(Application.persistentDataPath + URL_SAVE_DATA, FileMode.Open);
            BinaryFormatter bf = new BinaryFormatter();
            GameSavedData data = (GameSavedData)bf.Deserialize(file);
            // The file is closed after reading and reopened before writing the patched data back.
            file.Close();

            file = File.Open(Application.persistentDataPath + URL_SAVE_DATA, FileMode.Open);
            bf = new BinaryFormatter();

            data.configuracion_guardada = configuracion_actual;

            bf.Serialize(file, data);
            file.Close();
        }
    }

    void AplicarConfiguracionGuardada()
    {
		QualitySettings.SetQualityLevel(configuracion_actual.nueva_calidad);
		// Converts the linear slider value to decibels with 20·log10(v). Example: 1 gives 0 dB,
		// and 0.5 gives about -6.02 dB.
		AudioController.instance.master_mixer.audioMixer.SetFloat("param_volume", Mathf.Log10(configuracion_actual.nuevo_volumen) * 20);
		GameObject.FindObjectOfType<TiltShift>().enabled = configuracion_actual.nuevo_tilt;
		GameObject.FindObjectOfType<Antialiasing>().enabled = configuracion_actual.nuevo_antialiasing;

		// Needs TiltShift, Antialiasing and OptionsMenu in the scene; the menu then shows the
		// applied values.
		GameObject.FindObjectOfType<OptionsMenu> ().InicializarOpciones ();
    }

    public void UpdateObjetosTrasladados()
    {
		// Fresh arrays from CreateNewData hold null strings until SaveOverworldCurrentState fills
		// them, so the first entry's position decides whether anything is restored.
		if (objetos_trasladados.Length > 0 && objetos_trasladados [0].position != null)
		{
			for (int i = 0; i < objetos_trasladados.Length; i++) 
			{
				Transform MySelf = GameObject.Find ("SavePos" + i).transform;
				// Detaching first makes the assigned position a world position, matching how it
				// was read when saved.
				MySelf.parent = null;

				Vector3 desiredPos = getVector3fromString (objetos_trasladados [i].position);
				MySelf.transform.position = desiredPos;

				MySelf.rotation = Quaternion.Euler(getVector3fromString(objetos_trasladados [i].rotation));

				Vector3 prev_scale = MySelf.localScale;

				MySelf.localScale = getVector3fromString (objetos_trasladados [i].scale);
				// Copying the new z into prev_scale limits the comparison to x and y. Example:
				// (1,2,1) becoming (2,1,1) differs, so a horizontal MoveOnNega turns vertical.
				prev_scale.z = MySelf.localScale.z;

                if (MySelf.GetComponent<MoveOnNega>() && MySelf.localScale != prev_scale)
                {
                    if (MySelf.GetComponent<MoveOnNega>().current_movement == MoveOnNega.MovementDirection.horizontal)
                    {
                        MySelf.GetComponent<MoveOnNega>().current_movement = MoveOnNega.MovementDirection.vertical;
                    }
                    else
                    {
                        MySelf.GetComponent<MoveOnNega>().current_movement = MoveOnNega.MovementDirection.horizontal;
                    }
                }

                if (MySelf.GetComponent<MovableOutline>()) 
                {
                    // Boundaries are recalculated after the object has been moved and rescaled.
                    MySelf.GetComponent<MovableOutline>().UpdateBoundaries();
                }
			}
		}	
        
        if (pos_objeto_rotado.Length > 0 && pos_objeto_rotado[0] != null)
        {
            for (int i = 0; i < pos_objeto_rotado.Length; i++)
            {
                Transform RotPoint = GameObject.Find("RotPoint" + i).transform;
                Vector3 nuevaPos = getVector3fromString(pos_objeto_rotado[i]);
                // The stored z is an angle, so the object's current z is kept and only x and y
                // move.
                nuevaPos.z = RotPoint.position.z;
                RotPoint.position = nuevaPos;
                RotPoint.GetComponent<ObjetosQueRotan>().SetOffsets();
            }
        }
    }

    /// <summary>
    /// Expects at least three comma-separated parts in invariant format. Example: "1.5,-2,0"
    /// becomes (1.5, -2, 0); fewer parts throw.
    /// </summary>
    public Vector3 getVector3fromString(string rString)
    {
        string[] temp = rString.Split(',');
        float x = float.Parse(temp[0], CultureInfo.InvariantCulture);
        float y = float.Parse(temp[1], CultureInfo.InvariantCulture);
        float z = float.Parse(temp[2], CultureInfo.InvariantCulture);
        Vector3 rValue = new Vector3(x, y, z);
        return rValue;
    }

    public string getStringfromVector3(Vector3 rVector)
    {
        float x = rVector.x;
        float y = rVector.y;
        float z = rVector.z;
        // Invariant culture keeps "." as the decimal mark, so the commas stay unambiguous for
        // getVector3fromString.
        string rValue = x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture) + "," + z.ToString(CultureInfo.InvariantCulture);
        return rValue;
    }

	/// <summary>
	/// Only updates the in-memory arrays; Save must follow for the data to reach disk. Every
	/// "SavePos" i and "RotPoint" i must exist in the scene.
	/// </summary>
	public void SaveOverworldCurrentState()
	{
		//Guardo posicion de todos los objetos trasladables
		//-------------------------------------------------
		for (int i = 0; i < objetos_trasladados.Length; i++) 
		{
			Transform MySelf = GameObject.Find ("SavePos" + i).transform;
			MySelf.parent = null;

			// Stored relative to Controlador.instance.global_offset.
			objetos_trasladados [i].position = getStringfromVector3 (MySelf.position - Controlador.instance.global_offset);
			objetos_trasladados [i].rotation = getStringfromVector3 (MySelf.rotation.eulerAngles);
			objetos_trasladados [i].scale = getStringfromVector3 (MySelf.localScale);
		}

        //Guardo pos de objetos que rotan
        for (int i = 0; i < pos_objeto_rotado.Length; i++)
        {
            Transform MySelf = GameObject.Find("RotPoint" + i).transform;
            MySelf.parent = null;

            Vector3 nuevaPos = MySelf.position;
            // Packs the z rotation angle into the z slot, so one string carries both position and
            // angle.
            nuevaPos.z = MySelf.rotation.eulerAngles.z;
            pos_objeto_rotado[i] = getStringfromVector3(nuevaPos - Controlador.instance.global_offset);
        }
    }

	#region Metodos generales

    public void UpdateTipoMovimiento()
    {
        if(current_scene_type == Initializer.type.overworld)
        {
            last_tipo_movimiento = Personaje.instance.tipo_actual;
        }
    }   

	public void ChangeStateDoor()
	{
		// id_puerta must be a valid index here, since only null or empty arrays are guarded.
		if (puertas_estado != null && puertas_estado.Length > 0)
			puertas_estado [id_puerta] = 1;
	}
	#endregion

	#region Guardado y carga
	public void Save()
	{
        if (is_demo) return;

        // The icon coroutine runs alongside the write and needs the object to stay active.
        StartCoroutine("SavingIcon");

		BinaryFormatter bf = new BinaryFormatter();

        FileStream file;
		if (File.Exists (Application.persistentDataPath + URL_SAVE_DATA))
		{
			file = File.Open(Application.persistentDataPath + URL_SAVE_DATA, FileMode.Open);
		}
		else
		{
			file = File.Create (Application.persistentDataPath + URL_SAVE_DATA);
		}

		// Each field is copied into a new GameSavedData, and the whole object is serialized in one
		// call.
		GameSavedData data = new GameSavedData ();
        data.configuracion_guardada = configuracion_actual;
        data.version = version;
		data.revision = revision;
        data.last_saved_level = last_saved_level;
        data.global_estado = global_estado;
        data.puertas_estado = puertas_estado;
        data.puertas_ya_visitadas = puertas_ya_visitadas;
        data.triggers_estado = triggers_estado;
        data.zonas_estado = zonas_estado;
		data.objetos_trasladados = objetos_trasladados;
        data.pos_objeto_rotado = pos_objeto_rotado;
		data.id_focus_point = id_focus_point;
		data.id_puerta = id_puerta;
		data.last_tipo_movimiento = last_tipo_movimiento;
        data.interruptores_estado = interruptores_estado;
        data.zonas_negativas_estado = zonas_negativas_estado;
        data.tutoriales_estado = tutoriales_estado;

        bf.Serialize(file, data);
		file.Close();
	}

    /// <summary>
    /// Fades the "SaveIndicador" image in and out three times over about three seconds; does
    /// nothing if that object is absent.
    /// </summary>
    IEnumerator SavingIcon()
    {
		if (GameObject.Find ("SaveIndicador")) 
		{
			Image _image = GameObject.Find ("SaveIndicador").GetComponent<Image> ();
			Color color = Color.white;
			color.a = 0;
			_image.color = color;

			for (int i = 0; i < 3; i++)
			{
				_image.DOFade (1, 0.5f);
				yield return new WaitForSeconds (0.5f);
				_image.DOFade (0, 0.5f);
				yield return new WaitForSeconds (0.5f);
			}
		}
    }

    IEnumerator DeletingIcon()
    {
		if (GameObject.Find ("SaveIndicador")) 
		{
			Image _image = GameObject.Find ("SaveIndicador").GetComponent<Image> ();
			// Same blink as SavingIcon, but red, to mark a deletion.
			Color color = Color.red;
			color.a = 0;
			_image.color = color;

			for (int i = 0; i < 3; i++) 
			{
				_image.DOFade (1, 0.5f);
				yield return new WaitForSeconds (0.5f);
				_image.DOFade (0, 0.5f);
				yield return new WaitForSeconds (0.5f);
			}
		}
    }

	/// <summary>
	/// Returns true only when a compatible file was read and applied. An incompatible file is
	/// deleted and false is returned; with no file, last_saved_level becomes -1.
	/// </summary>
	public bool Load() //Cargo la informacion guardada, me sirve 
	{
		if (File.Exists (Application.persistentDataPath + URL_SAVE_DATA)) //Si hubiera informacion
		{
			BinaryFormatter bf = new BinaryFormatter ();
			FileStream file = File.Open (Application.persistentDataPath + URL_SAVE_DATA, FileMode.Open);
			GameSavedData data = (GameSavedData)bf.Deserialize (file);
			file.Close ();

			if (version != data.version || revision > data.revision)
            {
                print("This is a newer version. Old data is going to be deleted.");
                DeleteData(true);

                return false;
            }

			configuracion_actual = data.configuracion_guardada;
			// Options are applied immediately, before the level fields are copied.
			AplicarConfiguracionGuardada ();

			last_saved_level = data.last_saved_level;
            global_estado = data.global_estado;
            puertas_estado = data.puertas_estado;
            puertas_ya_visitadas = data.puertas_ya_visitadas;
			triggers_estado = data.triggers_estado;
            zonas_estado = data.zonas_estado;
			objetos_trasladados = data.objetos_trasladados;
            pos_objeto_rotado = data.pos_objeto_rotado;
            id_focus_point = data.id_focus_point;
			id_puerta = data.id_puerta;
			last_tipo_movimiento = data.last_tipo_movimiento;
			interruptores_estado = data.interruptores_estado;
			zonas_negativas_estado = data.zonas_negativas_estado;
            tutoriales_estado = data.tutoriales_estado;

			return true;
		}
		else
		{
			last_saved_level = -1;
			return false;
		}
	}

	/// <summary>
	/// Zeroes each array while keeping its length (null arrays stay null), resets the PlayerPrefs
	/// key col_count and removes the file. immediate skips the red icon.
	/// </summary>
	public void DeleteData(bool immediate=false)
	{
        PlayerPrefs.SetInt("col_count", 0);
        PlayerPrefs.Save();

		last_saved_level = -1;
        puertas_estado = (puertas_estado == null) ? null : new int[puertas_estado.Length];
        puertas_ya_visitadas = (puertas_ya_visitadas == null) ? null : new int[puertas_ya_visitadas.Length];
        triggers_estado = (triggers_estado == null) ? null : new int[triggers_estado.Length];
        zonas_estado = (zonas_estado == null) ? null : new int[zonas_estado.Length];
        objetos_trasladados = (objetos_trasladados == null) ? null : new GameSavedData.objeto_trasladado[objetos_trasladados.Length];
        pos_objeto_rotado = (pos_objeto_rotado == null) ? null : new string[pos_objeto_rotado.Length];
		id_focus_point = 0;
		id_puerta = 0;
		last_tipo_movimiento = Personaje.tipo_movimiento.horizontal;
		interruptores_estado = (interruptores_estado == null) ? null : new int[interruptores_estado.Length];
		zonas_negativas_estado = (zonas_negativas_estado == null) ? null : new int[zonas_negativas_estado.Length];
		global_estado = new int[global_estado.Length];
        tutoriales_estado = new int[tutoriales_estado.Length];

        if (File.Exists (Application.persistentDataPath + URL_SAVE_DATA)) 
		{
            if (!immediate) StartCoroutine("DeletingIcon");
			File.Delete (Application.persistentDataPath + URL_SAVE_DATA);
		}
	}

    /// <summary>
    /// Makes the same reset as DeleteData, but keeps the file and saves the zeroed state with
    /// last_saved_level at -1.
    /// </summary>
    public void FinishGame()
    {
        last_saved_level = -1;
        puertas_estado = (puertas_estado == null) ? null : new int[puertas_estado.Length];
        puertas_ya_visitadas = (puertas_ya_visitadas == null) ? null : new int[puertas_ya_visitadas.Length];
        triggers_estado = (triggers_estado == null) ? null : new int[triggers_estado.Length];
        zonas_estado = (zonas_estado == null) ? null : new int[zonas_estado.Length];
        objetos_trasladados = (objetos_trasladados == null) ? null : new GameSavedData.objeto_trasladado[objetos_trasladados.Length];
        pos_objeto_rotado = (pos_objeto_rotado == null) ? null : new string[pos_objeto_rotado.Length];
        id_focus_point = 0;
        id_puerta = 0;
        last_tipo_movimiento = Personaje.tipo_movimiento.horizontal;
        interruptores_estado = (interruptores_estado == null) ? null : new int[interruptores_estado.Length];
        zonas_negativas_estado = (zonas_negativas_estado == null) ? null : new int[zonas_negativas_estado.Length];
        global_estado = new int[global_estado.Length];
        tutoriales_estado = new int[tutoriales_estado.Length];

        Save();
    }
	#endregion
}

/// <summary>
/// BinaryFormatter payload; Load checks its version and revision before copying fields into
/// ValoresGlobales.
/// </summary>
[System.Serializable]
public class GameSavedData
{
    public int version;    
	public int revision;

	public int last_saved_level;

	public int[] global_estado;
	public int[] puertas_estado; //Lista de puertas y si estan marcadas o no. este es el estado del mundo
    public int[] puertas_ya_visitadas;
    public int[] triggers_estado;
    public int[] zonas_estado;

    public configuracion configuracion_guardada;
    public objeto_trasladado[] objetos_trasladados;
    public string[] pos_objeto_trasladado;
    public string[] pos_objeto_rotado;
	public int id_focus_point;
	public int id_puerta;
	public int[] interruptores_estado;
	public int[] zonas_negativas_estado;
    public Personaje.tipo_movimiento last_tipo_movimiento;
    public int[] tutoriales_estado;

    /// <summary>
    /// Options stored inside the save; GuardarConfiguracionActual rewrites this part without
    /// touching the rest.
    /// </summary>
    [Serializable]
    public struct configuracion
    {
        public int nueva_calidad;
        public float nuevo_volumen;
        public bool nuevo_antialiasing;
        public bool nuevo_tilt;

        public int resolution_ancho;
        public int resolution_alto;
        public bool nuevo_fullscreen;
    }

    /// <summary>
    /// Each member holds an "x,y,z" string produced by getStringfromVector3.
    /// </summary>
    [Serializable]
    public struct objeto_trasladado
    {
        public string position;
        public string scale;
        public string rotation;
    }
}
