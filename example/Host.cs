// The host: does the engine's part. It builds the scenes, starts the run-sharing server
// stand-in, runs frames and turns typed lines into input, UI events, contacts and triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Stubs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Host : IDisposable
{
	readonly ShareServer oServer;
	public bool bQuit => Engine.QuitRequested;

	public Host(string sDataFolder, bool bWeb)
	{
		Application.persistentDataPath = System.IO.Path.GetFullPath(sDataFolder);
		Directory.CreateDirectory(Application.persistentDataPath);
		VBRGlobal.bWebBuild = bWeb;
		Engine.QuitRequested = false;
		Engine.Errors.Clear();
		Input.SetMouse(Vector3.zero, false);
		oServer = ShareServer.Start();
		Scenes.sServerAddress = oServer.Address;
		Scenes.Register();
		Engine.LoadScene(0);
		Frames(1);
	}

	public void Dispose() => oServer.Dispose();

	/// <summary>
	/// Runs one typed command and returns its printed reply. Command failures of the four caught
	/// exception kinds become a line starting with "? ". Exceptions of any other type propagate to
	/// the caller. Errors that the engine records while the command runs are also appended, one
	/// "error:" line each.
	/// </summary>
	public string Run(string sLine)
	{
		List<string> a = Split(sLine);
		// A blank line, or one made only of whitespace, splits to nothing. It runs no frames and
		// returns an empty reply.
		if (a.Count == 0) return string.Empty;
		// Engine.Errors is not cleared between commands, so only entries added after this count
		// belong to this command. For example, with 3 entries before and 5 after, the last two are
		// reported.
		int iErrors = Engine.Errors.Count;
		string sOut;
		try { sOut = Execute(a); }
		catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException || ex is InvalidOperationException)
		{
			sOut = "? " + ex.Message + "\n";
		}
		foreach (Exception ex in Engine.Errors.Skip(iErrors)) sOut += "error: " + ex.GetType().Name + ": " + ex.Message + "\n";
		return sOut;
	}

	/// <summary>
	/// Invariant culture keeps "0.5" parsing the same on every machine, whatever the system locale
	/// is.
	/// </summary>
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>
	/// Dispatches on the first token and indexes the later tokens directly. A command given too few
	/// arguments throws IndexOutOfRangeException, and Run turns that into a "? " reply. Most UI
	/// commands finish by running one frame so the scripts react before the reply is built.
	/// </summary>
	string Execute(List<string> a)
	{
		switch (a[0])
		{
			case "frames": Frames(int.Parse(a[1])); return string.Empty;
			// Syntax is click TARGET METHOD [ARG]. TARGET is the object that owns the listener,
			// not the button. It may be inactive, because the search is for the wired call, not
			// for the object.
			case "click": return Fire(Find(a[1], true), a[2], a.Count > 3 ? a[3] : null);
			case "text":
			{
				InputField f = Widget<InputField>(a[1]);
				// Every token after the field name is joined with single spaces. Runs of spaces
				// inside quotes survive because Split keeps a quoted span as one token.
				f.text = string.Join(" ", a.Skip(2));
				// Only onEndEdit is raised here, as if the player had confirmed the edit.
				// onValueChanged is not raised.
				f.onEndEdit.Invoke(f.text);
				Frames(1);
				return string.Empty;
			}
			case "value":
			{
				GameObject o = Find(a[1]);
				// A Slider on the object takes precedence. Otherwise the object must carry an
				// interactable Scrollbar, or Widget throws.
				if (o.GetComponent<Slider>() is Slider s) { s.value = F(a[2]); s.onValueChanged.Invoke(s.value); }
				else { Scrollbar b = Widget<Scrollbar>(a[1]); b.value = F(a[2]); b.onValueChanged.Invoke(b.value); }
				Frames(1);
				return string.Empty;
			}
			case "toggle":
			{
				Toggle t = Widget<Toggle>(a[1]);
				t.isOn = a[2] == "on";
				t.onValueChanged.Invoke(t.isOn);
				Frames(1);
				return string.Empty;
			}
			case "key":
			{
				// The optional second argument is how many frames the keys stay held, and defaults
				// to 1. "ctrl+z 3" holds both keys for three frames and then releases them.
				int n = a.Count > 2 ? int.Parse(a[2]) : 1;
				foreach (string k in a[1].Split('+')) Input.SetKey(k, true, true);
				Frames(n);
				foreach (string k in a[1].Split('+')) Input.SetKey(k, false, false);
				return string.Empty;
			}
			case "mouse":
				// A fourth token sets the button: "down" means pressed, and any other word means
				// released. Without a fourth token, null is passed in place of a button state.
				Input.SetMouse(new Vector3(F(a[1]), F(a[2])), a.Count > 3 ? a[3] == "down" : (bool?)null);
				return string.Empty;
			case "wheel": Input.SetWheel(F(a[1])); return string.Empty;
			case "touch":
			{
				var oTouches = new List<Touch>();
				// Arguments are read in groups of four: x, y, dx, dy. A trailing group with fewer
				// than four numbers is ignored. "touch" with no numbers passes an empty array.
				for (int i = 1; i + 3 < a.Count; i += 4)
					oTouches.Add(new Touch { position = new Vector2(F(a[i]), F(a[i + 1])), deltaPosition = new Vector2(F(a[i + 2]), F(a[i + 3])) });
				Input.SetTouches(oTouches.ToArray());
				return string.Empty;
			}
			case "pointer": return Pointer(a[1], Find(a[2]), new Vector2(F(a[3]), F(a[4])));
			case "hit":
			case "part":
			{
				GameObject oA = Find(a[1]);
				// The contact point needs all three coordinates, meaning six tokens in total. With
				// fewer, the first object's own position is used. "hit" and "part" differ only in
				// the flag passed to Contact.
				Vector3 vPoint = a.Count > 5 ? new Vector3(F(a[3]), F(a[4]), F(a[5])) : oA.transform.position;
				Engine.Contact(oA, Find(a[2]), vPoint, a[0] == "hit");
				return string.Empty;
			}
			case "enter":
			case "exit": Engine.Overlap(Find(a[1]), Find(a[2]), a[0] == "enter"); return string.Empty;
			case "move":
			{
				Rigidbody r = Find(a[1]).GetComponent<Rigidbody>() ?? throw new ArgumentException(a[1] + " has no rigidbody");
				r.transform.position = new Vector3(F(a[2]), F(a[3]), F(a[4]));
				// A velocity needs three more numbers after the position. With them the body is
				// woken so it moves; with only a position it is put to sleep where it was placed.
				if (a.Count > 7) { r.velocity = new Vector3(F(a[5]), F(a[6]), F(a[7])); r.WakeUp(); }
				else r.Sleep();
				return string.Empty;
			}
			// Both forms can target inactive objects. With a component name, the reply lists that
			// component's public fields; without one, it is the object tree seen by Show.
			case "show": return a.Count > 2 ? Fields(Find(a[1], true), a[2]) : Show(Find(a[1], true), 0, true);
			case "find":
				// Matches by substring against active objects only, one full hierarchy path per
				// line.
				return string.Concat(Engine.Objects.Where(o => o.activeInHierarchy && o.name.Contains(a[1])).Select(o => Path(o) + "\n"));
			case "quit": Engine.QuitRequested = true; return string.Empty;
			default: return "? unknown command " + a[0] + "\n";
		}
	}

	public void Frames(int n)
	{
		// Stops early once a quit is requested, so "frames 100" after a quit runs fewer frames or
		// none.
		for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
	}

	// NAME#N is the N-th object of that name; active objects come first.
	static GameObject Find(string sName, bool bInactiveToo = false)
	{
		// If TryParse fails it leaves n at 0, which is why the else branch resets it. "Ball#2"
		// looks for the second "Ball"; "A#x" looks for an object literally named "A#x". A '#' in
		// first position is kept as part of the name.
		int n = 1;
		int iHash = sName.LastIndexOf('#');
		if (iHash > 0 && int.TryParse(sName.Substring(iHash + 1), out n)) sName = sName.Substring(0, iHash);
		else n = 1;
		var oFound = Engine.Objects.Where(o => o.name == sName && o.activeInHierarchy).ToList();
		// Inactive objects are used only when no active one has the name and the caller allows it.
		// Active ones are never mixed with inactive ones.
		if (oFound.Count == 0 && bInactiveToo) oFound = Engine.Objects.Where(o => o.name == sName).ToList();
		// A count of 0 or one past the end both fail. For example, "Ball#3" fails when only two
		// balls are found.
		if (n < 1 || n > oFound.Count) throw new ArgumentException("no active object " + sName + (n > 1 ? "#" + n : ""));
		return oFound[n - 1];
	}

	/// <summary>
	/// Used by the text, value and toggle commands. It refuses missing components and disabled
	/// widgets, so a scripted action cannot reach what a player could not.
	/// </summary>
	static T Widget<T>(string sName) where T : Selectable
	{
		T w = Find(sName).GetComponent<T>() ?? throw new ArgumentException(sName + " is no " + typeof(T).Name);
		if (!w.interactable) throw new ArgumentException(sName + " is not interactable");
		return w;
	}

	/// <summary>
	/// Snapshots the active objects first with ToList, because invoking an event can add or remove
	/// objects while the sequence is still being read. Each item pairs a widget and one of its
	/// events with the value that event is invoked with. Buttons pass null. An InputField yields
	/// both of its events.
	/// </summary>
	static IEnumerable<(Selectable, UnityEvent, object)> Events()
	{
		foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy).ToList())
			foreach (Selectable s in o.GetComponents<Selectable>())
			{
				if (s is Button b) yield return (s, b.onClick, null);
				if (s is Slider sl) yield return (s, sl.onValueChanged, sl.value);
				if (s is Scrollbar sc) yield return (s, sc.onValueChanged, sc.value);
				if (s is Toggle t) yield return (s, t.onValueChanged, t.isOn);
				if (s is InputField f) { yield return (s, f.onValueChanged, f.text); yield return (s, f.onEndEdit, f.text); }
			}
	}

	string Fire(GameObject oTarget, string sMethod, string sArg)
	{
		foreach (var (oWidget, oEvent, oValue) in Events())
			foreach (PersistentCall c in oEvent.calls)
			{
				// A listener's target may be a component or a GameObject. Both are reduced to the
				// owning object so that it can be compared with the click target.
				GameObject oOwner = c.target is Component oc ? oc.gameObject : c.target as GameObject;
				if (oOwner != oTarget || c.methodName != sMethod) continue;
				// The optional argument matches if any stored argument, printed in invariant
				// culture, equals it ignoring case. For example, a stored bool true prints as
				// "True", which matches "true". This is how buttons wired to the same method but
				// with different arguments are told apart.
				if (sArg != null && !c.arguments.Any(x => string.Equals(Convert.ToString(x, CultureInfo.InvariantCulture), sArg, StringComparison.OrdinalIgnoreCase))) continue;
				// The first matching call decides the reply. If its widget is disabled, the
				// command reports that, and it does not go on to look for another enabled widget
				// wired the same way.
				if (!oWidget.interactable) return oWidget.name + " is not interactable\n";
				// The whole event is invoked, not just the matched call. Every listener on that
				// widget runs, in the order it was added.
				oEvent.Invoke(oValue);
				Frames(1);
				return string.Empty;
			}
		return "? no active control wired to " + oTarget.name + "." + sMethod + (sArg != null ? "(" + sArg + ")" : "") + "\n";
	}

	/// <summary>
	/// Drag state carried between pointer commands: cleared by "down", set by "drag", and kept
	/// through "up". An up handler can therefore tell a drag from a tap.
	/// </summary>
	bool bDragged;

	string Pointer(string sKind, GameObject o, Vector2 vPosition)
	{
		var oData = new PointerEventData(null) { position = vPosition, dragging = bDragged };
		foreach (Component c in o.GetComponents<Component>())
		{
			if (sKind == "down" && c is IPointerDownHandler d) d.OnPointerDown(oData);
			// Drag handlers always see dragging as true, even on the first drag after a down.
			if (sKind == "drag" && c is IDragHandler g) { oData.dragging = true; g.OnDrag(oData); }
			if (sKind == "up" && c is IPointerUpHandler u) u.OnPointerUp(oData);
		}
		bDragged = sKind == "down" ? false : sKind == "drag" || bDragged;
		// Anything other than "up" leaves the pointer counted as over the UI until an "up"
		// arrives.
		EventSystem.bPointerOverUI = sKind != "up";
		Frames(1);
		return string.Empty;
	}

	/// <summary>
	/// Builds a slash-separated path from the root, for example "Canvas/MainMenu/NewGame". Sibling
	/// objects with the same name give identical paths.
	/// </summary>
	static string Path(GameObject o) => o.transform.parent == null ? o.name : Path(o.transform.parent.gameObject) + "/" + o.name;

	/// <summary>
	/// Prints at most two decimals, so (1.236, 0, -2) becomes "(1.24, 0, -2)".
	/// </summary>
	static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);

	// What a player would see of an object: its state, then its active children's.
	static string Show(GameObject o, int iDepth, bool bTop)
	{
		// Indentation is two spaces per level of depth.
		StringBuilder s = new StringBuilder(new string(' ', iDepth * 2) + o.name);
		// Only the top object gets its activity, position and rotation; children show their state
		// alone.
		if (bTop) s.Append(o.activeInHierarchy ? " active at " : " inactive at ").Append(V(o.transform.position)).Append(" turned ").Append(V(o.transform.eulerAngles));
		var oState = new List<string>();
		foreach (Component c in o.GetComponents<Component>())
		{
			switch (c)
			{
				// Each component is matched by at most one case, so case order matters for
				// subclasses. For example, a LineRenderer is reported as a line before the general
				// Renderer case can see it.
				case Text t: oState.Add("\"" + t.text + "\""); break;
				case InputField f: oState.Add("field \"" + f.text + "\""); break;
				case Slider sl: oState.Add("slider " + sl.value.ToString("0.###")); break;
				case Scrollbar sc: oState.Add("scrollbar " + sc.value.ToString("0.###")); break;
				case Toggle t: oState.Add("toggle " + (t.isOn ? "on" : "off")); break;
				case Button b: oState.Add(b.interactable ? "button" : "button (disabled)"); break;
				case Image i when i.sprite != null: oState.Add("image " + i.sprite.texture.width + "x" + i.sprite.texture.height); break;
				case LineRenderer l: oState.Add("line of " + l.positions.Count + " points"); break;
				case Renderer r when r.sharedMaterial != null: oState.Add("material " + r.sharedMaterial.name + (r.enabled ? "" : " (hidden)")); break;
				case Rigidbody r: oState.Add("velocity " + V(r.velocity) + (r.IsSleeping() ? " asleep" : "")); break;
				case AudioSource au when au.isPlaying: oState.Add("playing"); break;
				case ParticleSystem p when p.isPlaying: oState.Add("playing"); break;
			}
		}
		if (oState.Count > 0) s.Append(": ").Append(string.Join(", ", oState));
		s.Append('\n');
		// Children are listed only below an active object, and only those switched on themselves.
		// A hidden panel therefore prints as a single line.
		if (o.activeInHierarchy)
			foreach (Transform t in o.transform)
				if (t.gameObject.activeSelf) s.Append(Show(t.gameObject, iDepth + 1, false));
		return s.ToString();
	}

	static string Fields(GameObject o, string sComponent)
	{
		// Accepts either the component's own type name or its direct base type's name. With
		// several matches, the first component on the object wins.
		Component c = o.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == sComponent || x.GetType().BaseType.Name == sComponent) ?? throw new ArgumentException(o.name + " has no " + sComponent);
		StringBuilder s = new StringBuilder();
		// Walks up the inheritance chain and stops before the engine base classes. DeclaredOnly
		// lists each level's members once, and engine-level members are left out.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				s.Append(f.Name).Append(" = ").Append(Format(f.GetValue(c))).Append('\n');
			foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				if (p.GetIndexParameters().Length == 0) s.Append(p.Name).Append(" = ").Append(Format(p.GetValue(c))).Append('\n');
		}
		return s.ToString();
	}

	static string Format(object v)
	{
		switch (v)
		{
			case null: return "null";
			// The Unity object's bool conversion makes a destroyed object print as "null" even
			// though the reference is set.
			case UnityEngine.Object u: return u ? u.name : "null";
			case Vector3 v3: return V(v3);
			// Strings are matched before IEnumerable because a string is also a sequence of chars.
			case string str: return "\"" + str + "\"";
			case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
			default:
				// Structs other than primitives and enums are expanded field by field,
				// recursively. Vector3 never reaches here because it is caught above.
				if (v.GetType().IsValueType && !v.GetType().IsPrimitive && !v.GetType().IsEnum)
					return "{ " + string.Join(", ", v.GetType().GetFields().Select(f => f.Name + ": " + Format(f.GetValue(v)))) + " }";
				return Convert.ToString(v, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Splits on whitespace outside double quotes; the quote characters themselves are dropped.
	/// `text Name "a  b"` gives three tokens, the last being "a  b". A pair of quotes with nothing
	/// between them still creates an empty token. An unclosed quote runs to the end of the line.
	/// </summary>
	static List<string> Split(string sLine)
	{
		var a = new List<string>();
		StringBuilder s = null;
		bool bQuoted = false;
		foreach (char c in sLine)
		{
			if (c == '"') { bQuoted = !bQuoted; s ??= new StringBuilder(); }
			else if (char.IsWhiteSpace(c) && !bQuoted) { if (s != null) a.Add(s.ToString()); s = null; }
			else (s ??= new StringBuilder()).Append(c);
		}
		if (s != null) a.Add(s.ToString());
		return a;
	}
}
