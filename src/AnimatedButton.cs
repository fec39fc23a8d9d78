using UnityEngine;


public class AnimatedButton : MonoBehaviour
{
	public float incrementarTamano = 0.2f;		//! % del tamaño que el botón aumentará al animarse (0 = 0% aumento, 1 = 100% aumento)
	public float velocidadCambioTamano = 0.3f;	//! La velocidad de expansión y retracción de la animación
	private float _animationStatus;				//! El estado de la animación
	private Vector3 _normalScale;				//! El escalado "normal" del botón, sin animación
	private bool _blockAnimation;				//! Variable que indica si la animación debe estar bloqueada
	public bool _animationON = true;			//! Variable que indica si la animación debe estar ON o OFF

	public AnimatedButton()
	{
	}

	public bool animationON
	{
		get {
			return _animationON;
		}
		set {
			_animationON = value;
		}
	}

	// Initialization
	public void Awake ()
	{
		_blockAnimation = false;
		_animationStatus = 0;
		_normalScale = transform.localScale;
	}


	// Update is called once per frame
	void Update ()
	{
		//Si la animación está bloqueada, no se anima el botón
		if (_blockAnimation==true){
			return;
		}
		//Si la animación está desactivada, desactivamos la animación volviendo al tamaño normal
		if (_animationON == false) {
			//Si ya está en tamaño normal, terminamos
			if (transform.localScale.x == _normalScale.x){
				return;
			}else{
				//Forzamos la velocidad negativa para volver al tamaño normal
				velocidadCambioTamano = - Mathf.Abs(velocidadCambioTamano);
			}
		}
		_animationStatus += Time.deltaTime;

		Vector3 variation = transform.localScale;
		//Calculamos la variación lineal del eje X y del eje Y
		variation.x += Time.deltaTime * velocidadCambioTamano;
		// Y grows by the same fraction of its normal size as X, so the shape is kept. For example,
		// a normal scale of (2, 1) at speed 0.3 gives X +0.3·dt and Y +0.15·dt.
		variation.y += Time.deltaTime * velocidadCambioTamano * _normalScale.y/_normalScale.x; //! Calculo Y proporcional a X
		//Si se ha sobrepasado la variación máxima, establecemos la variación máxima y cambiamos el signo de la velocidad
		if (variation.x > _normalScale.x * (1f + incrementarTamano))
		{
			// Clamp at the peak. A normal X of 2 with incrementarTamano 0.2 caps at 2.4, and the
			// speed turns negative so the button shrinks on the next frame.
			variation.x = _normalScale.x * (1f + incrementarTamano);
			variation.y = _normalScale.y * (1f + incrementarTamano);
			velocidadCambioTamano = - Mathf.Abs(velocidadCambioTamano);
			_animationStatus = 0;
		}
		//Si se ha sobrepasado la variación mínima, establecemos la variación mínima y cambiamos el signo de la velocidad
		if (variation.x < _normalScale.x)
		{
			// The clamp sets X exactly to normal, so with the animation off the equality check
			// above stops updating on the next frame.
			variation.x = _normalScale.x;
			variation.y = _normalScale.y;
			velocidadCambioTamano =  Mathf.Abs(velocidadCambioTamano);
			_animationStatus = 0;
		}

		//Asignamos la variación
		transform.localScale = variation;
	}

	void buttonDown() {
		// Freezes the scale at its current value until buttonUp.
		_blockAnimation = true;
	}

	void buttonUp() {
		_blockAnimation = false;
		_animationStatus = 0;
	}

	public void setNormalScale(Vector3 scale) {
		_normalScale = scale;
	}
}
