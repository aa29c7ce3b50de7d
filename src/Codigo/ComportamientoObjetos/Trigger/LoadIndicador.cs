using UnityEngine;
using UnityEngine.UI;

public class LoadIndicador : MonoBehaviour
{
	public static LoadIndicador instance;
	private Image _image;
	//! Multiplicador para demorar el tiempo que demora en llenarse el indicador
	private float multiplicador = 1.5f;
	//! Que valor se aumenta al imagen
	private float current_value;
	//! Determina si estas incrementando el indicador o decrementandolo
	private bool increase;
	//! Referencia del objeto
	private TriggeableObject _target;

	void Awake()
	{
		if(instance)
		{
			if(instance != this)
			{
				Destroy(this.gameObject);
			}
		}
		else
		{
			instance = this;
		}
	}

	void Start()
    {
		_image = GetComponent<Image>();
    }

	public void IncreaseIndicator(TriggeableObject obj) {
		_target = obj;
		increase = true;
	}

	public void DecreaseIndicator() {
		_target = null;
		increase = false;
	}

	void Update()
	{
		if(increase) {
			current_value = Time.deltaTime;
		} else {
			current_value = -Time.deltaTime;
		}

		_image.fillAmount += current_value * multiplicador;
		// Si se llena el indicador se activa el objeto
		if(_image.fillAmount == 1) {
			_target.Activate();
			increase = false;
		}
	}
}
