	using System.Globalization;
	using UnityEngine;

	public class GRES_Demo_02 : MonoBehaviour
	{
		public GRES_Solver bounce;
		public GRES_Solver prepForSine;
		public GRES_Solver sineSolver;
		float x;

		Color maxColor = new Color(0.79f, 1.00f, 0.55f);

		void Start()
		{
			GetComponent<Renderer>().material = new Material(Shader.Find("Unlit/Color"));
			GetComponent<Renderer>().material.SetColor("_Color", Color.black);

			// Wraps into -3.14..3.14, the range where the sine series below is accurate.
			prepForSine = new GRES_Solver("(($x/5)^($x/5))%6.28-3.14");
			prepForSine.Prepare();

			// Taylor series for sin up to the x^13 term.
			sineSolver = new GRES_Solver("($x) - ($x)^3/6 + ($x)^5/120 - ($x)^7/5040 + ($x)^9/362880 - ($x)^11/39916800 + ($x)^13/6227020800");
			sineSolver.Prepare();

			bounce = new GRES_Solver();
			bounce.Prepare();
			bounce.SetVariable(x);
		}
		void OnEnable()
		{
			Camera.main.transform.localPosition = new Vector3(3.0f, 3.0f, -28.0f);
			Camera.main.transform.localEulerAngles = Vector3.zero;
		}

		void FixedUpdate()
		{
			x += 0.1f;
			// x cycles through 0 to 15 in steps of 0.1 each fixed step.
			x %= 15;
			prepForSine.SetVariable(x);
			sineSolver.SetVariable(prepForSine.Evaluate());

			
			// The sine value is inserted into the expression as text, so it is rebuilt and
			// prepared every step; the outer ^2 then ^0.5 gives the absolute value, and the *5
			// factor matches the height/5 used for the colour below. The text has a '.' and no
			// exponent, whatever the culture, as the expression reads numbers.
			bounce.SetExpression("((" + sineSolver.Evaluate().ToString("F9", CultureInfo.InvariantCulture) + "/2^((($x/5)^($x/5)-1.57)/3.14))^2)^0.5*5");
			bounce.Prepare();
			bounce.SetVariable(x);

			float height = bounce.Evaluate();
			GetComponent<Renderer>().material.SetColor("_Color", Color.Lerp(Color.black, maxColor, height / 5.0f));

			transform.position = new Vector3(x,height,0.0f);
		}
	}
