/*
 * Draws a two-projector ground telegraph. InitializeTelegraph copies the main material, shares it
 * with the sub projector, sets the size and offset, and chooses a fill routine for DoFill. Callers
 * then call DoFill with a fill fraction to grow the sub projector inside the main projector's
 * area.
 */
using UnityEngine;

public class UITelegraph : MonoBehaviour
{
	public Projector MainTelegraph;
	public Projector SubTelegraph;
	public delegate void fillAction(float fillPercent);
	/// <summary>
	/// Stays unchanged for fill types not listed in the switch, so a caller must check it is set
	/// before calling it.
	/// </summary>
	public fillAction DoFill;

	public void InitializeTelegraph(Texture img, Color tColor, Vector2 telegraphSize, Vector3 telegraphOffset, TelegraphFillType fillType, bool Ally = true)
	{
		Material tMat = new Material(MainTelegraph.material);
		MainTelegraph.material = tMat;
		MainTelegraph.material.SetTexture("_ShadowTex", img);
		if (Ally)
		{
			MainTelegraph.material.color = tColor;
		}
		else
		{
			MainTelegraph.material.color = Color.red;
		}
		SubTelegraph.material = MainTelegraph.material;
		MainTelegraph.transform.localPosition = telegraphOffset;
		SubTelegraph.transform.localPosition = Vector3.zero;

		MainTelegraph.gameObject.SetActive(true);

		MainTelegraph.orthographicSize = telegraphSize.y;
		// The orthographic size is set from the height and the aspect from width over height. A
		// zero height gives a non-finite aspect.
		MainTelegraph.aspectRatio = telegraphSize.x / telegraphSize.y;

		SubTelegraph.aspectRatio = MainTelegraph.aspectRatio;

		switch (fillType)
		{
			case TelegraphFillType.Scale:
				DoFill = Scale;
				break;
			case TelegraphFillType.ScaleForward:
				DoFill = ScaleForward;
				break;
			case TelegraphFillType.ScaleForwardAspectRatio:
				DoFill = ScaleForwardAR;
				break;
		}
	}
	public void DeinitializeTelegraph()
	{
		if (MainTelegraph.gameObject.GetActive())
		{
			MainTelegraph.gameObject.SetActive(false);
		}
	}

	void ScaleForwardAR(float fillPercent)
	{
		SubTelegraph.orthographicSize = MainTelegraph.orthographicSize * fillPercent;
		// The aspect grows as the fill shrinks, so the projected width stays equal to the main
		// width while only the height changes.
		SubTelegraph.aspectRatio = MainTelegraph.aspectRatio / fillPercent;
		Vector3 pos = SubTelegraph.transform.localPosition;
		// This offset keeps the sub projector moving down as it shrinks. For example, with a main
		// size of 4 and a fill of 0.5, it sits at y = -2.
		pos.y = -(MainTelegraph.orthographicSize - SubTelegraph.orthographicSize);
		SubTelegraph.transform.localPosition = pos;
	}

	void ScaleForward(float fillPercent)
	{
		SubTelegraph.orthographicSize = MainTelegraph.orthographicSize * fillPercent;
		Vector3 pos = SubTelegraph.transform.localPosition;
		pos.y = -(MainTelegraph.orthographicSize - SubTelegraph.orthographicSize);
		SubTelegraph.transform.localPosition = pos;
	}

	void Scale(float fillPercent)
	{
		SubTelegraph.orthographicSize = MainTelegraph.orthographicSize * fillPercent;
	}
}
