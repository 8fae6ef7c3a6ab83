// The host's commands (see README): what a player, the physics and the OS would do to the game.
// Each command is echoed as "> command" and followed by at least one frame of 1/60 s.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
	static int framesRun;

	// Runs one input line; false when the game is over (`quit` or Application.Quit).
	public static bool Run(string line)
	{
		// Everything from the first '#' on is dropped. So "key Space # jump" runs as "key Space",
		// and a line holding only a comment is skipped with no echo and no frame.
		int hash = line.IndexOf('#');
		if (hash >= 0) line = line.Substring(0, hash);
		line = line.Trim();
		if (line.Length == 0) return true;
		Console.WriteLine("> " + line);
		// A null separator array splits on any whitespace. With empty entries removed, w[0] is the
		// first word, and it always exists because the trimmed line is not empty.
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w[0] == "quit") return false;
		// framesRun is zeroed before Execute so Run can tell whether the command stepped any
		// frames. Commands such as send, click, move and screen step none themselves, and neither
		// does a command that fails before stepping.
		framesRun = 0;
		try
		{
			Execute(w);
		}
		catch (Exception e)
		{
			// Arguments are read as w[1], w[2] and so on with no length check, so a short command
			// such as "hold Space" ends up here as "missing argument". Any other failure prints
			// its message, and frames already played stay played.
			Console.WriteLine("error: " + (e is IndexOutOfRangeException ? "missing argument" : e.Message));
		}
		if (framesRun == 0) Frames(1);
		// Host.QuitRequested is read after the frames. A script that asks to quit during them ends
		// the run here, after a "quit" line.
		if (!Host.QuitRequested) return true;
		Console.WriteLine("quit");
		return false;
	}

	static void Execute(string[] w)
	{
		switch (w[0])
		{
			case "wait":
				Frames(Seconds(w[1]));
				break;
			case "key":
				// The key is down for exactly one frame and up for one more, so a script polling
				// it sees one press and then the release.
				Host.SetKey(Key(w[1]), true);
				Frames(1);
				Host.SetKey(Key(w[1]), false);
				Frames(1);
				break;
			case "hold":
				Host.SetKey(Key(w[1]), true);
				// The seconds become frames: "hold Right 0.5" keeps the key down for 30 frames,
				// then plays one frame with it released.
				Frames(Seconds(w[2]));
				Host.SetKey(Key(w[1]), false);
				Frames(1);
				break;
			case "send":
				// An active object of that name wins; failing that, an inactive one is taken, so
				// messages can reach hidden objects. The optional fourth word goes through Arg,
				// and a count of zero means no script on the target took the method.
				GameObject target = Need(First(w[1], true) ?? First(w[1], false), w[1]);
				if (Host.Send(target, w[2], w.Length > 3 ? Arg(w[3]) : null) == 0)
					Console.WriteLine("error: no script on " + w[1] + " has " + w[2]);
				break;
			case "click":
				Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
				break;
			case "pointer":
				// The words are kind, object, x, y and an optional pointer id (default 0). Unlike
				// send, the object must be shown.
				Pointer(w[1], Need(Shown(w[2], 1), w[2]), new Vector2(F(w[3]), F(w[4])), w.Length > 5 ? int.Parse(w[5]) : 0);
				break;
			case "touch":
			case "untouch":
				Touch(w[1], w[2], w[0] == "touch");
				break;
			case "move":
				// This sets the world position of the first active object of that name; inactive
				// objects are never moved.
				Need(First(w[1], true), w[1]).transform.position = new Vector3(F(w[2]), F(w[3]), F(w[4]));
				break;
			case "app":
				if (w[1] != "pause" && w[1] != "resume") throw new Exception("app pause|resume");
				// The objects are copied to a list before sending. Every active one gets
				// OnApplicationPause with true for pause and false for resume.
				foreach (GameObject g in Host.AllObjects.Where(o => o.activeInHierarchy).ToList())
					Host.Send(g, "OnApplicationPause", w[1] == "pause");
				break;
			case "screen":
				PrintScreen();
				break;
			default:
				Console.WriteLine("error: unknown command " + w[0]);
				break;
		}
	}

	static void Frames(int count)
	{
		// The loop stops as soon as quit is requested, so frames after Application.Quit are not
		// played. framesRun is counted before Step, so a frame whose step throws still counts.
		for (int i = 0; i < count && !Host.QuitRequested; i++)
		{
			framesRun++;
			try
			{
				Host.Step();
			}
			catch (Exception e)
			{
				// Here the whole exception is printed, stack trace included, unlike the
				// message-only error in Run, and the remaining frames still run.
				Console.WriteLine("error: " + e);
			}
		}
	}

	static int Seconds(string s)
	{
		// Seconds are rounded to whole frames, with at least one: "0.5" gives 30, "0.01" gives
		// round(0.6) = 1, and "0" also gives 1.
		return Math.Max(1, (int)Math.Round(F(s) * 60f));
	}

	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static KeyCode Key(string name)
	{
		// Names match KeyCode members ignoring case, so "space" gives KeyCode.Space. An unknown
		// name throws, and Run prints the message.
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	static object Arg(string s)
	{
		int i;
		float f;
		bool b;
		// The types are tried in order: "3" becomes int 3, "2.5" float 2.5, "true" or "False" a
		// bool, and anything else stays a string.
		if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
		if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
		if (bool.TryParse(s, out b)) return b;
		return s;
	}

	static GameObject Need(GameObject g, string name)
	{
		if (g == null) throw new Exception("no such object shown or active: " + name);
		return g;
	}

	static GameObject First(string name, bool activeOnly)
	{
		// With activeOnly false, an inactive object can match too; the first match in
		// Host.AllObjects wins.
		return Host.AllObjects.FirstOrDefault(g => g.name == name && (!activeOnly || g.activeInHierarchy));
	}

	// The n-th object of that name a player can see: active, on no hidden canvas and inside its canvas.
	static GameObject Shown(string name, int n)
	{
		// n counts from 1, so Skip(n - 1) leaves the wanted match first. Fewer matches than n
		// gives null, which Need turns into an error.
		return Host.AllObjects.Where(g => g.name == name && Shown(g)).Skip(n - 1).FirstOrDefault();
	}

	static bool Shown(GameObject g)
	{
		if (!g.activeInHierarchy) return false;
		// Every canvas from the object itself up to the root must be enabled and must contain the
		// object, so an object inside a nested canvas is checked against both canvases.
		for (Transform t = g.transform; t != null; t = t.parent)
		{
			Canvas canvas = t.GetComponent<Canvas>();
			if (canvas != null && (!canvas.enabled || !OnScreen(g, t.gameObject))) return false;
		}
		return true;
	}

	static bool Enabled(Component c)
	{
		Behaviour b = c as Behaviour;
		return b == null || b.enabled;
	}

	// Like the event system: the Button and Toggle react, and so does every other click handler.
	static void Click(string name, int n)
	{
		GameObject g = Need(Shown(name, n), name + (n > 1 ? " #" + n : ""));
		bool clickable = false;
		// Each enabled component is tried in turn, so an object carrying both a Button and another
		// click handler fires both.
		foreach (Component c in g.GetComponents<Component>())
		{
			if (!Enabled(c)) continue;
			if (c is Button)
			{
				clickable = true;
				// A Button that is not interactable still marks the object clickable: no error is
				// printed, but nothing happens.
				if (((Button)c).interactable) ((Button)c).onClick.Invoke();
			}
			else if (c is Toggle)
			{
				clickable = true;
				if (((Toggle)c).interactable) ((Toggle)c).isOn = !((Toggle)c).isOn;
			}
			else if (c is IPointerClickHandler)
			{
				// Other handlers get pointer data at (0, 0) with pointer id 0 and the clicked
				// object as pointerEnter.
				clickable = true;
				((IPointerClickHandler)c).OnPointerClick(PointerData(g, new Vector2(0f, 0f), 0));
			}
		}
		if (!clickable) Console.WriteLine("error: nothing to click on " + name);
	}

	static PointerEventData PointerData(GameObject g, Vector2 position, int id)
	{
		PointerEventData data = new PointerEventData();
		data.position = position;
		data.pointerId = id;
		data.pointerEnter = g;
		return data;
	}

	static void Pointer(string kind, GameObject g, Vector2 position, int id)
	{
		// An unknown kind throws before any handler is called. Every matching handler then gets
		// the same PointerEventData object.
		if (kind != "down" && kind != "up" && kind != "drag") throw new Exception("pointer down|up|drag");
		PointerEventData data = PointerData(g, position, id);
		foreach (Component c in g.GetComponents<Component>())
		{
			if (!Enabled(c)) continue;
			if (kind == "down" && c is IPointerDownHandler) ((IPointerDownHandler)c).OnPointerDown(data);
			else if (kind == "up" && c is IPointerUpHandler) ((IPointerUpHandler)c).OnPointerUp(data);
			else if (kind == "drag" && c is IDragHandler) ((IDragHandler)c).OnDrag(data);
		}
	}

	// A contact between A and the nearest B (by name or tag) that has an enabled collider. The
	// message goes to each collider's object, or to the nearest parent with a script handling it.
	static void Touch(string a, string b, bool enter)
	{
		GameObject ga = Need(First(a, true), a);
		// ColliderOf also searches children, so A's collider may sit on a child, and the messages
		// then start from that child's object.
		Collider ca = ColliderOf(ga);
		if (ca == null) throw new Exception(a + " has no enabled collider");
		Collider cb = null;
		float best = float.MaxValue;
		foreach (GameObject o in Host.AllObjects)
		{
			// B may match by name or by tag. A itself is skipped even when it matches.
			if (o == ga || !o.activeInHierarchy || (o.name != b && o.tag != b)) continue;
			Collider c = ColliderOf(o);
			if (c == null) continue;
			Vector3 d = o.transform.position - ga.transform.position;
			float distance = d.x * d.x + d.y * d.y + d.z * d.z;
			if (distance < best)
			{
				best = distance;
				cb = c;
			}
		}
		if (cb == null) throw new Exception("no active " + b + " with an enabled collider");
		// One trigger on either side makes it a trigger contact for both. A trigger A against a
		// solid B still sends OnTriggerEnter to both.
		if (ca.isTrigger || cb.isTrigger)
		{
			string method = enter ? "OnTriggerEnter" : "OnTriggerExit";
			Deliver(ca.gameObject, method, cb);
			Deliver(cb.gameObject, method, ca);
		}
		else
		{
			string method = enter ? "OnCollisionEnter" : "OnCollisionExit";
			Deliver(ca.gameObject, method, new Collision(cb.gameObject));
			Deliver(cb.gameObject, method, new Collision(ca.gameObject));
		}
	}

	static Collider ColliderOf(GameObject g)
	{
		// The object's own colliders come first, then its children's; disabled ones are passed
		// over.
		return g.GetComponentsInChildren<Collider>().FirstOrDefault(c => c.enabled);
	}

	static void Deliver(GameObject g, string method, object arg)
	{
		for (Transform t = g.transform; t != null; t = t.parent)
		{
			// The walk stops at the first object where some script takes the message. If none up
			// to the root does, the contact is dropped without output.
			if (Host.Send(t.gameObject, method, arg) > 0) return;
		}
	}

	// What a player would see: the scene, each shown canvas with its visible texts, the popup.
	static void PrintScreen()
	{
		Console.WriteLine("scene: " + Host.CurrentScene);
		foreach (GameObject g in Host.AllObjects.ToList())
		{
			// A text inside a nested canvas is listed under its own canvas and again under each
			// shown canvas above it.
			if (g.GetComponent<Canvas>() == null || !Shown(g)) continue;
			Console.WriteLine("canvas: " + g.name);
			foreach (Text t in g.GetComponentsInChildren<Text>())
			{
				if (Enabled(t) && !string.IsNullOrEmpty(t.text) && Shown(t.gameObject))
					Console.WriteLine("  " + t.name + ": " + t.text.Replace("\n", "\\n"));
			}
		}
		// The popup is found by name and read from its MessageText child, whose text is printed as
		// is, line breaks included.
		GameObject popup = First("PopupMessageCanvas", true);
		if (popup != null && Shown(popup))
		{
			Text message = popup.GetComponentsInChildren<Text>().FirstOrDefault(t => t.name == "MessageText");
			if (message != null) Console.WriteLine("popup: " + message.text);
		}
	}

	// Inside the canvas's rectangle (the worlds scrolled aside are not seen).
	static bool OnScreen(GameObject g, GameObject canvas)
	{
		RectTransform rt = canvas.GetComponent<RectTransform>();
		if (rt == null) return true;
		Vector3 d = g.transform.position - canvas.transform.position;
		// The test allows half the canvas size plus one unit of slack, measured by world offset.
		// On a canvas 1080 wide, an object 541 units from the centre is still inside; one 1080
		// units away is not.
		return Math.Abs(d.x) <= rt.sizeDelta.x / 2f + 1f && Math.Abs(d.y) <= rt.sizeDelta.y / 2f + 1f;
	}
}
