// The host's part of the Unity player: loads the first scene's root object (the Game component),
// runs frames, delivers typed input and prints the scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Player
{
	public static class Host
	{
		// Starts the game as the first scene would: its root object (Resources/Game) comes to life.
		public static GameObject Start(string dataPath)
		{
			Application.persistentDataPath = dataPath;
			EngineLoop.Reset();
			GameObject scene = Resources.Load<GameObject>("Game");
			if (scene == null)
			{
				UnityEngine.Debug.Log("No first scene (Resources/Game) in the build: running an empty scene.");
				return null;
			}
			GameObject root = UnityEngine.Object.Instantiate(scene);
			root.name = scene.name;
			return root;
		}

		// Carries out one command line; false when the session should end.
		public static bool Execute(string line, TextWriter output)
		{
			string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			switch (words[0])
			{
				case "frames":
					EngineLoop.Step(int.Parse(words[1], CultureInfo.InvariantCulture));
					output.WriteLine("frame " + Time.frameCount);
					return true;
				case "tap":
					Tap(Number(words[1]), Number(words[2]));
					return true;
				case "swipe":
					Swipe(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
					return true;
				case "click":
				{
					// A click command may hold spaces ("map point"): it is the rest of the line.
					string command = string.Join(" ", words, 1, words.Length - 1);
					output.WriteLine(Click(command) ? "clicked " + command : "no button " + command);
					return true;
				}
				case "tree":
					foreach (GameObject root in EngineLoop.RootObjects())
					{
						WriteTree(root.transform, 0, output);
					}
					return true;
				case "quit":
					return false;
				default:
					output.WriteLine("unknown command: " + words[0]);
					return true;
			}
		}

		public static void Quit()
		{
			EngineLoop.SendToAll("OnApplicationQuit", null);
		}

		static float Number(string word)
		{
			return float.Parse(word, CultureInfo.InvariantCulture);
		}

		static void Tap(float x, float y)
		{
			Input.SetPointer(new Vector2(x, y), true);
			EngineLoop.Step();
			Input.SetPointer(new Vector2(x, y), false);
			EngineLoop.Step();
		}

		static void Swipe(float x1, float y1, float x2, float y2)
		{
			const int steps = 6;
			for (int i = 0; i <= steps; i++)
			{
				float f = (float)i / steps;
				Input.SetPointer(new Vector2(x1 + (x2 - x1) * f, y1 + (y2 - y1) * f), true);
				EngineLoop.Step();
			}
			Input.SetPointer(new Vector2(x2, y2), false);
			EngineLoop.Step();
		}

		// Presses the first active, enabled button whose click command this is (a disabled collider takes
		// no touch), as NGUI does: the OnClick message.
		public static bool Click(string command)
		{
			foreach (GameObject root in EngineLoop.RootObjects())
			{
				foreach (UIButtonZ buttonZ in root.GetComponentsInChildren<UIButtonZ>(false))
				{
					UIButton button = buttonZ.GetComponent<UIButton>();
					Collider collider = buttonZ.GetComponent<Collider>();
					if (buttonZ.isActiveAndEnabled && buttonZ.m_ClickCommand == command && (button == null || button.isEnabled) && (collider == null || collider.enabled))
					{
						buttonZ.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
						EngineLoop.Step();
						return true;
					}
				}
			}
			return false;
		}

		static void WriteTree(Transform t, int depth, TextWriter output)
		{
			if (!t.gameObject.activeInHierarchy)
			{
				return;
			}
			// The point through the camera that draws the object (the UI camera for NGUI widgets): the one to tap.
			Vector3 p = t.position;
			Camera cam = UICamera.FindCameraFor(t.gameObject);
			if (cam != null)
			{
				p = cam.WorldToScreenPoint(p);
			}
			StringBuilder line = new StringBuilder();
			line.Append(' ', depth * 2).Append(t.gameObject.name);
			line.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0}, {1:0})", p.x, p.y));
			// A label shows its text.
			UILabel label = t.GetComponent<UILabel>();
			if (label != null && !string.IsNullOrEmpty(label.text))
			{
				line.Append(" \"").Append(label.text).Append('"');
			}
			// A head shows whose face it wears: its user, and the guest head that user chose.
			HeadBase head = t.GetComponent<HeadBase>();
			if (head != null && head.m_User != null)
			{
				line.Append(" face: ").Append(head.m_User.localID).Append(' ').Append(head.m_User.getString("GuestHeadName", string.Empty, UserDataStore.LocalAndServer));
			}
			output.WriteLine(line.ToString());
			for (int i = 0; i < t.childCount; i++)
			{
				WriteTree(t.GetChild(i), depth + 1, output);
			}
		}
	}
}
