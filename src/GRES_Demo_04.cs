/*
 * Draws a closed outline with a LineRenderer from two expressions, a top curve and a bottom curve,
 * each sampled at 50 evenly spaced x values in [-1, 1].
 */
using UnityEngine;

public class GRES_Demo_04 : MonoBehaviour
{
	public GRES_Solver heartBottom;
	public GRES_Solver heartTop;

	public Material unlitMat;

	LineRenderer lr;

	void Start()
	{
		// The heart: https://www.wolframalpha.com/input?i=plot+3%2F4*(%24x%5E2)%5E(1%2F3)+%2B+(1-%24x%5E2)%5E(1%2F2)+,,+3%2F4*(%24x%5E2)%5E(1%2F3)+-+(1-%24x%5E2)%5E(1%2F2)
		heartTop = new GRES_Solver("3/4*($x^2)^(1/3) + (1-$x^2)^(1/2)");

		heartBottom = new GRES_Solver("3/4*($x^2)^(1/3) - (1-$x^2)^(1/2)");


		heartTop.Prepare();
		heartBottom.Prepare();

		int steps = 50;

		lr = gameObject.AddComponent<LineRenderer>();

		lr.startWidth = 0.1f;
		lr.endWidth = 0.1f;

		lr.positionCount = steps * 2;

		for (var i = 0; i < steps; i++)
		{
			// Maps i from 0..49 to x from -1..1. For example, i=0 gives -1 and i=49 gives 1.
			float xPos = ((2f * i) / (steps - 1)) - 1f;

			heartTop.SetVariable(xPos);
			heartBottom.SetVariable(xPos);

			float yTop = heartTop.Evaluate();
			float yBottom = heartBottom.Evaluate();


			lr.SetPosition(i, new Vector3(xPos, yTop));
			// Bottom points fill the indices from the end (i=0 → 99, i=49 → 50). The line
			// therefore runs left to right along the top, then right to left along the bottom, and
			// loop closes it at x=-1.
			lr.SetPosition(steps * 2 - i - 1, new Vector3(xPos, yBottom));
			lr.loop = true;

			lr.material = unlitMat;
			lr.material.SetColor("_Color", new Color(1f, 0.2f, 0.35f));
		}
	}

	private void OnEnable()
	{
		Camera.main.transform.localPosition = new Vector3(3.25f, 0.2f, -5f);
		Camera.main.transform.localEulerAngles = new Vector3(0f, -40f, 0f);
	}
}
