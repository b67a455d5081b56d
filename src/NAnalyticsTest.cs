/*
 * Debug GUI with buttons for setting the analytics app key and sending a sample event.
 */
using UnityEngine;
using MinimalJson;

public class NAnalyticsTest : MonoBehaviour {

	int buttonCount = 0;
	int buttonLineCount = 0;

	Vector2 begin = new Vector2 (10f, 10f);
	Vector2 size = new Vector2 (240f, 120f);
	Vector2 gap = new Vector2 (10f, 30f);

	void Start () {
	}

	void Update () {

	}

	void OnGUI () 
	{
		if(Button ("APPKEY"))
		{
			NAnalytics.GetSharedInstance ().SetAppKey ("YOUR_APP_KEY");
		}

		NextLine ();

		if (Button ("SET")) {
			JsonObject jo = new JsonObject ();
			jo.set ("a", "b");
			NAnalytics.GetSharedInstance ().Set ("SET", jo);
		}

		// Resets the layout counters so each OnGUI pass starts again at the top left.
		ResetButtons ();
	}

	void NextLine()
	{
		buttonCount = 0;
		buttonLineCount += 1;
	}

	void ResetButtons()
	{
		buttonCount = 0;
		buttonLineCount = 0;
	}

	bool Button(string title)
	{
		buttonCount += 1;
		return GUI.Button(new Rect(begin.x + ((buttonCount - 1) * (size.x+gap.x)), begin.y + (buttonLineCount * (size.y+gap.y)), size.x, size.y), title);
	}

}
