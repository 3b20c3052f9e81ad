/*
 * Shows an averaged frame rate on a UI label and steps through five image effects, one at a time,
 * then all of them, then none. Update accumulates per-frame rates and rewrites the label every
 * updateInterval seconds. NextEffect advances curretIndex over the list that Start builds from the
 * effect fields.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class FramesPerSecond : MonoBehaviour
{
	public Text label;
	
	public float updateInterval = 0.5f;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	public int curretIndex = -1;

	public Text effectName;
	public BloomOptimized e1;
	public ColorCorrectionCurves e2;
	public ScreenSpaceAmbientOcclusion e3;
	public VignetteAndChromaticAberration e4;
	public DepthOfField e5;

	public List<MonoBehaviour> effects;
	
	void Start()
	{
		timeleft = updateInterval;

		effects = new List<MonoBehaviour>() { e1, e2, e3, e4, e5 };
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Adds each frame's instantaneous rate (timeScale / deltaTime), so the label shows the
		// mean of per-frame rates; a timeScale of 0 adds 0.
		accum += Time.timeScale / Time.deltaTime;
		++frames;

		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			label.text = "FPS. " + (accum / frames).ToString("f1");

			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}

	public void NextEffect()
	{
		string[] effectNames = { "Bloom", "Color Correction", "ScreenSpace Ambient Occlusion", "Vignette & Chromatic Aberration", "Depth Of Field", "All", "None" };

		// Only the single effect shown last is turned off here. Index Count means "All", which
		// fails this check, so every effect stays on until the next step turns them all off and
		// resets the index to -1.
		if (curretIndex >= 0 && curretIndex < effects.Count )
			effects[curretIndex].enabled = false;

		curretIndex++;

		if (curretIndex == effects.Count )
		{	
			foreach (var item in effects) 
			{
				item.enabled = true;
			}						
			effectName.text = "All";
		}
		else if (curretIndex > effects.Count)
		{
			foreach (var item in effects) 
			{
				item.enabled = false;
			}

			curretIndex = -1;

			effectName.text = "None";
		}
		else
		{			
			// Indices 0 to 4 line up with the first five names; "All" and "None" are set directly
			// in the branches above.
			effectName.text = effectNames[curretIndex];
			effects[curretIndex].enabled = true;
		}
	}
}
