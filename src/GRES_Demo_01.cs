	/*
	 * Demonstrates GRES_Solver by logging sample results when enabled and by evaluating the text
	 * of an input field on demand. Each expression goes through SetExpression, then Prepare, then
	 * Evaluate, with SetVariable supplying the value read as $x.
	 */
	using UnityEngine;
	using UnityEngine.UI;

	public class GRES_Demo_01 : MonoBehaviour
    {
		public InputField expressionField;
		[Space]
		public Text result;
		[Space]
		public InputField a;

		void OnEnable()
        {
			GRES_Solver solver = new GRES_Solver();
			solver.SetExpression("-((-90.5 / (7 - (1.75 + 4) ^ 2)) * twopi) - (2 + (8 % 1.5))");
			solver.Prepare();
			float result = solver.Evaluate();

			Debug.Log(result);

			solver.SetExpression("($x - 1)^2");
			solver.Prepare();
			result = solver.Evaluate();
			Debug.Log("($x - 1)^2 but without setting the variables: " + result);
			// Only the variable changes here, and Evaluate is called again without a new Prepare.
			solver.SetVariable(5.67f);
			result = solver.Evaluate();
			Debug.Log("($x - 1)^2 where x is 5.67: " + result);


			float[] series = new float[20];
			for(int count = 0; count < 20; count++)
            {
				// Spreads twenty samples evenly: count 0 gives -3, and count 19 gives 6*19/19-3 =
				// 3.
				solver.SetVariable((6f * count / 19f) - 3f);
				series[count] = solver.Evaluate();
            }
			Debug.Log("($x - 1)^2 for -3 <= x <= 3:\n" + string.Join<float>("\n", series));

			solver.SetExpression("$x");
			Debug.Log("Last x value: " + solver.Evaluate());

			solver.SetExpression("10i/3i");
			Debug.Log("Dividing integer 10i by 3i\n" + solver.Evaluate());
        }

		public void EvaluateDemoExpression()
        {
			// If the text does not parse, x stays 0.
			float.TryParse(a.text, out float x);

			GRES_Solver solver = new GRES_Solver(expressionField.text);
			solver.Prepare();
			solver.SetVariable(x);
			result.text = solver.Evaluate().ToString();
        }
    }
