/*
 * Draws a shape as particles by evaluating one-variable expressions with GRES_Solver. Start builds
 * four expressions and prepares each one. After that, every FixedUpdate moves a sampling position
 * t across x from -7 to 7 and spawns a few particles near it. Each particle takes its height from
 * one expression picked at random. A NaN result counts as no point, so a new x and expression are
 * tried.
 */
using UnityEngine;

public class GRES_Demo_03 : MonoBehaviour
{
	public GRES_Solver[] batPersonLogoExpressions;

	public GameObject particles;

	// Start is called before the first frame update
	void Start()
	{
		// This replaces any array assigned in the Inspector. Unity runs Start before the first
		// FixedUpdate, so every solver is prepared before it is evaluated.
		batPersonLogoExpressions = new GRES_Solver[4];

		// The Batman logo: https://www.wolframalpha.com/input?i=plot+(+(using+in+2*((-1*((abs(x)-1)^2)^0.5)*((3-abs(x))^2)^0.5/((abs(x)-1)*(3-abs(x))))^0.5+*(1%2b((abs(x)-3)^2)^0.5%2F(abs(x)-3))+*(1-(x%2F7)^2)^0.5+%2B(5%2B0.97*((x-0.5)^2+%2B+(x%2B0.5)^2)-3*((x-0.75)^2+%2B+(x%2B0.75)^2))*(1%2B((1-abs(x))^2)^0.5%2F(1-abs(x))))%2C(using-3)*(1-(x%2F7)^2)^0.5(using(abs(x)-4)%2F(x-4))%2C(using2.71052+%2B+1.5+-+0.5*abs(x)+-+1.35526+*(4-(abs(x)-1)^2)^0.5)*((abs(x)-1)^2)^0.5%2F(abs(x)-1)%2B0.9%2C(using3*abs(x)%2F4-(3*sqrt(33)-7)*x^2%2F112-3%2B(1-(abs(abs(x)-2)-1)^2)^0.5)+),+(using+in+-2*((-1*((abs(x)-1)^2)^0.5)*((3-abs(x))^2)^0.5/((abs(x)-1)*(3-abs(x))))^0.5+*(1%2b((abs(x)-3)^2)^0.5%2F(abs(x)-3))+*(1-(x%2F7)^2)^0.5+%2B(5%2B0.97*((x-0.5)^2+%2B+(x%2B0.5)^2)-3*((x-0.75)^2+%2B+(x%2B0.75)^2))*(1%2B((1-abs(x))^2)^0.5%2F(1-abs(x))))%2C(using(abs(x)-4)%2F(x-4))*-(1-(x%2F7)^2)^0.5%2C(using2.71052+%2B+1.5+-+0.5*abs(x)+-+1.35526+*(4-(abs(x)-1)^2)^0.5)*((abs(x)-1)^2)^0.5%2F(abs(x)-1)%2B0.9%2C(using3*abs(x)%2F4%2B(6*sqrt(10)%2F7%2B(1.5-0.5*abs(x))-6*sqrt(10)%2F14*sqrt(4-(abs(x)-1)^2))*((2-(abs(x)-1)^2)^0.5%2F(2-(abs(x)-1)^2)^0.5)+9*sqrt(33)%2F112*(x^2)-3+(1-(abs(abs(x)-2)-1)^2)^0.5)+)
		batPersonLogoExpressions[0] =
			new GRES_Solver(
				"2*((-1*((($x^2)^0.5-1)^2)^0.5)*((3-(($x^2)^0.5))^2)^0.5/(((($x^2)^0.5)-1)*(3-(($x^2)^0.5))))^0.5 * (1+(((($x^2)^0.5)-3)^2)^0.5/((($x^2)^0.5)-3)) * (1-($x/7)^2)^0.5 +(5+0.97*((($x-0.5)^2)^0.5+(($x+0.5)^2)^0.5)-3*((($x-0.75)^2)^0.5+(($x+0.75)^2)^0.5))*(1+((1-($x^2)^0.5)^2)^0.5/(1-(($x^2)^0.5)))");

		batPersonLogoExpressions[1] =
			new GRES_Solver(
				"(-3)*(1-($x/7)^2)^0.5 * ((((($x^2)^0.5)-4)^2)^0.5/((($x^2)^0.5)-4))^0.5");
		
		batPersonLogoExpressions[2] =
			new GRES_Solver(
				"(2.71052+1.5-0.5*(($x^2)^0.5)-1.35526* (4-((($x^2)^0.5)-1)^2)^0.5 )*((((($x^2)^0.5)-1)^2)^0.5/((($x^2)^0.5)-1))^0.5 +0.9");
		
		batPersonLogoExpressions[3] =
			new GRES_Solver(
				"(($x/2)^2)^0.5-0.0913722*$x^2-3+ (1-((((($x^2)^0.5)-2)^2)^0.5-1)^2)^0.5");

		foreach (var expr in batPersonLogoExpressions)
		{
			expr.Prepare();
		}
	}

	/// <summary>
	/// Sweep position along x. It starts just inside the left edge of the [-7, 7) range.
	/// </summary>
	float t = -6.99f;

	int density = 3;

	private void OnEnable()
	{
		Camera.main.transform.position = new Vector3(9f, 25f, -10f);
		Camera.main.transform.localEulerAngles = new Vector3(58f, -25f, 0f);
	}

	void FixedUpdate()
	{
		GenerateBatticles();
	}

	void GenerateBatticles()
	{
		// Each fixed step advances t by 0.1. Reaching 7 wraps it back by 14, so 7.01 becomes
		// -6.99.
		t += 0.1f;
		if (t >= 7f)
			t -= 14f;

		// Number of particle attempts per fixed step.
		for (var j = 0; j < density; j++)
		{
			float position_x = 0f;
			float position_y = float.NaN;

			// Makes up to 10 tries, each with a fresh x jittered by ±0.5 around t and a fresh
			// expression, and stops at the first result that is not NaN.
			for (var i = 0; i < 10 && float.IsNaN(position_y); i++)
			{
				position_x = UnityEngine.Random.Range(-0.5f, 0.5f) + t;
				// Keeps x inside ±7, where the (1-(x/7)^2)^0.5 factors stay real.
				position_x = Mathf.Clamp(position_x, -7f, 7f);
				int equation = UnityEngine.Random.Range(0, batPersonLogoExpressions.Length);
				// The solver holds the variable as state, so SetVariable must come before Evaluate
				// on the same instance.
				batPersonLogoExpressions[equation].SetVariable(position_x);
				position_y = batPersonLogoExpressions[equation].Evaluate();
			}

			// If all 10 tries gave NaN, this slot spawns nothing.
			if (!float.IsNaN(position_y))
			{
				GameObject particle = Instantiate<GameObject>(particles);
				particle.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
				particle.transform.SetParent(transform);
				// The expression value goes on local z, so the shape lies flat in this object's XZ
				// plane, which the tilted camera from OnEnable looks down on.
				particle.transform.localPosition = new Vector3(position_x, 0f, position_y);
			}
		}
	}
}
