// Replacement for LeanTween (an outside tween library): moveLocalX and scale tweens with linear and
// easeInQuart easing, a delay and a completion call, advanced each frame in game time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType
{
	linear,
	easeInQuart
}

public class LTDescr
{
	internal GameObject Target;
	internal bool IsScale;
	internal Vector3 From;
	internal Vector3 To;
	internal float Duration;
	internal float Delay;
	internal float Passed;
	internal bool Begun;
	internal LeanTweenType Ease;
	internal Action Completed;

	public LTDescr setEase(LeanTweenType Ease)
	{
		this.Ease = Ease;
		return this;
	}

	public LTDescr setDelay(float Delay)
	{
		this.Delay = Delay;
		return this;
	}

	public LTDescr setOnComplete(Action Completed)
	{
		this.Completed = Completed;
		return this;
	}
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> Tweens = new List<LTDescr>();
	static LeanTween Runner;

	public static LTDescr moveLocalX(GameObject Target, float To, float Time) => Add(new LTDescr { Target = Target, To = new Vector3(To, 0, 0), Duration = Time });

	public static LTDescr scale(GameObject Target, Vector3 To, float Time) => Add(new LTDescr { Target = Target, To = To, Duration = Time, IsScale = true });

	static LTDescr Add(LTDescr Tween)
	{
		// The tweens are run by a hidden object kept across scenes, made again when a reset removed it.
		if (Runner == null)
		{
			var Host = new GameObject("LeanTween");
			DontDestroyOnLoad(Host);
			Runner = Host.AddComponent<LeanTween>();
		}
		Tweens.Add(Tween);
		return Tween;
	}

	void Update()
	{
		foreach (LTDescr Tween in Tweens.ToList())
		{
			Transform Moved = Tween.Target == null ? null : Tween.Target.transform;
			if (Moved == null)
			{
				Tweens.Remove(Tween);
				continue;
			}
			Tween.Passed += UnityEngine.Time.deltaTime;
			if (Tween.Passed < Tween.Delay)
				continue;
			// The start value is taken when the tween first runs, after its delay.
			if (!Tween.Begun)
			{
				Tween.Begun = true;
				Tween.From = Tween.IsScale ? Moved.localScale : Moved.localPosition;
			}
			float Done = Mathf.Clamp((Tween.Passed - Tween.Delay) / Tween.Duration, 0, 1);
			float Eased = Tween.Ease == LeanTweenType.easeInQuart ? Done * Done * Done * Done : Done;
			if (Tween.IsScale)
				Moved.localScale = Tween.From + (Tween.To - Tween.From) * Eased;
			else
				Moved.localPosition = new Vector3(Tween.From.x + (Tween.To.x - Tween.From.x) * Eased, Moved.localPosition.y, Moved.localPosition.z);
			if (Done >= 1)
			{
				Tweens.Remove(Tween);
				Tween.Completed?.Invoke();
			}
		}
	}
}
