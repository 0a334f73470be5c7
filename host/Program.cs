// The start: does what Unity does when the app starts. It points the application at the Assets folder and a
// data folder, loads the first scene, runs frames, prints what the app logs and shows (loader text, popups,
// OnGUI texts, scene changes), and takes typed lines: "type NAME TEXT" fills an input field, "click NAME" presses a
// button, "wait SECONDS" lets frames run, "quit" stops.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class HostProgram
{
	public static void Main(string[] aArgs)
	{
		string tAssets = Path.GetFullPath(aArgs.Length > 0 ? aArgs[0] : "Assets");
		string tData = Path.GetFullPath(aArgs.Length > 1 ? aArgs[1] : "data");
		Application.persistentDataPath = Path.Combine(tData, "persistent");
		Application.temporaryCachePath = Path.Combine(tData, "cache");
		Directory.CreateDirectory(Application.persistentDataPath);
		Scenes.Register(tAssets);
		SceneManager.sceneLoaded += (s, m) => Console.WriteLine("[scene] " + s.name + " loaded (" + m + ")");

		ConcurrentQueue<string> tLines = new ConcurrentQueue<string>();
		bool tInputEnded = false;
		new Thread(() =>
		{
			string tLine;
			while ((tLine = Console.ReadLine()) != null) tLines.Enqueue(tLine);
			tInputEnded = true;
		}) { IsBackground = true }.Start();

		SceneManager.LoadScene(0);
		string tShown = "";
		DateTime tWaitUntil = DateTime.Now;
		while (!Application.isQuitting)
		{
			EngineLoop.Step();
			Thread.Sleep(10);
			string tNow = Shown();
			foreach (string tLine in tNow.Split('\n'))
			{
				if (tLine != "" && !tShown.Contains(tLine)) Console.WriteLine(tLine);
			}
			tShown = tNow;
			string tCommand;
			if (DateTime.Now < tWaitUntil || !tLines.TryDequeue(out tCommand))
			{
				if (tInputEnded && tLines.IsEmpty && DateTime.Now > tWaitUntil) break;
				continue;
			}
			string[] tParts = tCommand.Split(new[] { ' ' }, 3);
			GameObject tTarget = tParts.Length > 1 ? GameObject.Find(tParts[1]) : null;
			if (tParts[0] == "quit") break;
			else if (tParts[0] == "wait") tWaitUntil = DateTime.Now.AddSeconds(double.Parse(tParts[1], System.Globalization.CultureInfo.InvariantCulture));
			else if (tTarget == null) Console.WriteLine("[host] nothing named " + (tParts.Length > 1 ? tParts[1] : "") + " is shown");
			else if (tParts[0] == "click") tTarget.GetComponent<Button>().onClick.Invoke();
			else if (tParts[0] == "type") tTarget.GetComponent<InputField>().text = tParts.Length > 2 ? tParts[2] : "";
		}
	}

	// What the loader, the popups and OnGUI show now.
	private static string Shown()
	{
		string tText = "";
		foreach (string tLabel in GUI.drawn) tText += "[gui] " + tLabel + "\n";
		GameObject tLoader = GameObject.Find("UILoader/Content/TextDescription");
		if (tLoader != null && UILoader.CurrentState != UILoader.UILoaderState.Null) tText += "[loader] " + tLoader.GetComponent<TextMeshProUGUI>().text + "\n";
		foreach (string tLayout in new[] { "InfoPopUp", "OptionPopUp" })
		{
			GameObject tPopUp = GameObject.Find("UIPopUp/Container/Content/" + tLayout + "/Container");
			if (tPopUp == null) continue;
			tText += "[popup] " + tPopUp.transform.Find("TMPHeader").GetComponent<TextMeshProUGUI>().text + ": " + tPopUp.transform.Find("TMPBody").GetComponent<TextMeshProUGUI>().text + "\n";
		}
		return tText.TrimEnd('\n');
	}
}
