	using UnityEngine;
	using UnityEngine.UI;

	public class GRES_DemoUI : MonoBehaviour
    {
		public GameObject[] lessons;
		public Button[] buttons;

        // Start is called before the first frame update
        void Start()
        {
			foreach(GameObject g in lessons)
            {
				g.SetActive(false);
            }
        }

		/// <summary>
		/// Shows only the lesson at the given index; an index out of range hides them all.
		/// </summary>
		public void ActivateDemo(int index)
        {
			for(int count = 0; count < lessons.Length; count++)
            {
				lessons[count].SetActive(index == count);
            }
        }

    }
