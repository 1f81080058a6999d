// Stand-in for the phone's native popups (MobileNativeMessage, MobileNativeDialog, MobileNativeRateUs):
// each writes its title, text and choices; a dialog waits until the host answers it.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MNDialogResult
{
	YES,
	NO,
	RATED,
	DECLINED,
	REMIND
}

public class MobileNativeMessage
{
	public MobileNativeMessage(string Title, string Message) => Console.WriteLine("[" + Title + "] " + Message);
}

public class MNPopup
{
	/// <summary>
	/// Popups waiting for an answer, the newest last.
	/// </summary>
	public static readonly List<MNPopup> Open = new List<MNPopup>();

	public event Action<MNDialogResult> OnComplete;

	protected void Show(string Title, string Message, string Choices)
	{
		Console.WriteLine("[" + Title + "] " + Message + " (" + Choices + ")");
		Open.Add(this);
	}

	/// <summary>
	/// The host's answer to the newest open popup.
	/// </summary>
	public static void Answer(MNDialogResult Result)
	{
		if (Open.Count == 0)
		{
			Console.WriteLine("No popup is open");
			return;
		}
		MNPopup Popup = Open[Open.Count - 1];
		Open.Remove(Popup);
		Popup.Answered(Result);
	}

	protected virtual void Answered(MNDialogResult Result) => OnComplete?.Invoke(Result);
}

public class MobileNativeDialog : MNPopup
{
	public MobileNativeDialog(string Title, string Message) => Show(Title, Message, "YES/NO");
}

public class MobileNativeRateUs : MNPopup
{
	readonly string Title;
	readonly string Message;
	string AppUrl;

	public MobileNativeRateUs(string Title, string Message)
	{
		this.Title = Title;
		this.Message = Message;
	}

	public void SetAndroidAppUrl(string Url) => AppUrl = Url;
	public void Start() => Show(Title, Message, "RATED/DECLINED/REMIND");

	protected override void Answered(MNDialogResult Result)
	{
		if (Result == MNDialogResult.RATED)
			Application.OpenURL(AppUrl);
		base.Answered(Result);
	}
}
