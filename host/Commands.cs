// The typed commands: each does what Unity would do for a person at the screen (press a button,
// type, set a toggle or slider, point and click, press a key), lets time pass, or shows the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public class Commands
	{
		readonly TextWriter output;
		static readonly Assembly game = typeof(Main).Assembly;

		public Commands(TextWriter output) { this.output = output; }

		public void Execute(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return;
			string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (words[0])
			{
				case "wait": Engine.Run(Number(rest)); break;
				case "show": output.Write(ScreenText.Show()); break;
				case "press": Press(rest); break;
				case "type": case "set": Set(rest); break;
				case "point": PointAt(rest); Engine.Frame(); break;
				case "tap": GameObject tapped = Named(rest); Deliver(() => Pointer<IPointerDownHandler>(tapped, h => h.OnPointerDown(Event(tapped)))); break;
				case "drag": Drag(rest); break;
				case "click":
					if (rest.Length > 0) { PointAt(rest); Engine.Frame(); }
					UnityEngine.Input.Press(KeyCode.Mouse0);
					Engine.Frame();
					break;
				case "key":
					foreach (string k in rest.Split('+')) UnityEngine.Input.Press(UnityEngine.Input.Parse(k));
					Engine.Frame();
					break;
				case "hold": UnityEngine.Input.Hold(UnityEngine.Input.Parse(rest), true); break;
				case "release": UnityEngine.Input.Hold(UnityEngine.Input.Parse(rest), false); break;
				case "ui": EventSystem.current.pointerOverUI = rest == "on"; break;
				case "focus": Engine.Broadcast("OnApplicationFocus", rest != "off"); break;
				default: Call(words[0], rest); break;
			}
		}

		static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		/// <summary>"Target.Member": Target is an active object's name, or a component type in the
		/// scene (the only one of it, or the only active one), or a game class with a static member.
		/// Only the game's own classes and components: never a stand-in's class.</summary>
		static (object target, Type type) Resolve(string name, string member)
		{
			// A button on screen is on an active object and wired to a game component; a value may be
			// read from any object and any of its components.
			bool read = member.StartsWith("get_");
			var objects = Engine.Objects.Where(o => o.name == name && (o.activeInHierarchy || read)).OrderByDescending(o => o.activeInHierarchy).ToList();
			foreach (GameObject o in objects)
				foreach (Component c in o.GetComponents<Component>())
					if ((read || c.GetType().Assembly == game) && Find(c.GetType(), member) != null) return (c, c.GetType());
			Type type = game.GetType(name) ?? throw new ArgumentException("No object or game class named " + name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				var all = Engine.Objects.SelectMany(o => o.GetComponents<Component>()).Where(type.IsInstanceOfType).ToList();
				var active = all.Where(c => c.gameObject.activeInHierarchy).ToList();
				var pick = active.Count == 1 || !member.StartsWith("get_") ? active : all;
				if (pick.Count == 1) return (pick[0], type);
				if (pick.Count > 1) throw new ArgumentException(pick.Count + " objects hold " + name + ": name the object (" +
					string.Join(", ", pick.Select(c => c.name)) + ")");
			}
			return (null, type);
		}

		static MemberInfo Find(Type t, string member) => t.GetMember(member, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault();

		void Call(string what, string rest)
		{
			int dot = what.LastIndexOf('.');
			if (dot < 0) throw new ArgumentException("Unknown command " + what);
			var (target, type) = Resolve(what.Substring(0, dot), what.Substring(dot + 1));
			string name = what.Substring(dot + 1);
			string[] args = rest.Length == 0 ? new string[0] : rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.Where(x => x.Name == name && (x.IsStatic || target != null))
				.FirstOrDefault(x => x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length)
				?? throw new ArgumentException("No method " + what + " taking " + args.Length + " argument(s)");
			var ps = m.GetParameters();
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				values[i] = i < args.Length ? Convert(i == ps.Length - 1 && ps[i].ParameterType == typeof(string) ? string.Join(" ", args.Skip(i)) : args[i], ps[i].ParameterType)
					: ps[i].DefaultValue;
			if (m.ReturnType != typeof(void) && !(m.ReturnType == typeof(System.Collections.IEnumerator))) { output.WriteLine("= " + m.Invoke(m.IsStatic ? null : target, values)); return; }
			// A button is pressed during a frame, before Update, as Unity delivers clicks.
			Deliver(() =>
			{
				object result = m.Invoke(m.IsStatic ? null : target, values);
				if (result is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			});
		}

		static void Deliver(Action input)
		{
			Engine.Deliver(() => { try { input(); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); } });
			Engine.Frame();
		}

		static object Convert(string s, Type t)
		{
			if (t == typeof(string)) return s;
			if (t.IsEnum) return Enum.Parse(t, s, true);
			if (t == typeof(bool)) return s == "on" || s == "true" || s == "1";
			return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		/// <summary>Clicks a button: the active object of that name holding a Button.</summary>
		static void Press(string name)
		{
			Button b = Engine.Objects.Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<Button>()).FirstOrDefault(x => x != null)
				?? throw new ArgumentException("No active button named " + name);
			if (!b.interactable) throw new ArgumentException(name + " is disabled");
			Deliver(b.onClick.Invoke);
		}

		/// <summary>"set Target.field value": only what a person can set on the screen: an input field
		/// takes the text, a toggle on/off and a slider a number (each firing its event). "Target"
		/// alone names an object holding an input field, toggle or slider.</summary>
		static void Set(string rest)
		{
			string[] w = rest.Split(' ', 2);
			string value = w.Length > 1 ? w[1] : string.Empty;
			object field = null;
			int dot = w[0].LastIndexOf('.');
			if (dot > 0)
			{
				var (target, type) = Resolve(w[0].Substring(0, dot), w[0].Substring(dot + 1));
				MemberInfo member = Find(type, w[0].Substring(dot + 1)) ?? throw new ArgumentException("No member " + w[0]);
				field = member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)member).GetValue(target);
			}
			else field = Engine.Objects.Where(o => o.name == w[0]).SelectMany(o => o.GetComponents<Component>())
				.FirstOrDefault(c => c is TMP_InputField || c is Toggle || c is Slider) ?? throw new ArgumentException("No field named " + w[0]);
			switch (field)
			{
				case TMP_InputField i: Deliver(() => i.text = value); break;
				case Toggle t: Deliver(() => t.isOn = (bool)Convert(value, typeof(bool))); break;
				case Slider s: Deliver(() => s.value = Number(value)); break;
				default: throw new ArgumentException(w[0] + " is no input field, toggle or slider");
			}
		}

		static GameObject hoveredUI;
		// Far off the board, where no collider is.
		static readonly Vector3 Offscreen = new Vector3(-100000, -100000);

		/// <summary>"point COLUMN ROW" puts the mouse at that board cell's place on the screen (the
		/// collider there gets OnMouse* messages), "point NAME" at that object's place if it has a
		/// collider (a spider), else over that interface object (pointer enter/exit events, and the
		/// pointer counts as over the interface), "point none" off both.</summary>
		static void PointAt(string rest)
		{
			string[] w = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			GameObject named = w.Length == 1 && w[0] != "none" ? Named(w[0]) : null;
			GameObject ui = named && !named.GetComponent<Collider2D>() ? named : null;
			if (hoveredUI != ui)
			{
				GameObject left = hoveredUI;
				if (left) Engine.Deliver(() => Pointer<IPointerExitHandler>(left, h => h.OnPointerExit(Event(left))));
				hoveredUI = ui;
				if (ui) Engine.Deliver(() => Pointer<IPointerEnterHandler>(ui, h => h.OnPointerEnter(Event(ui))));
			}
			EventSystem.current.pointerOverUI = ui != null;
			// Through the camera that shows it: the level interface's for what the interface holds, else the board's.
			if (named && !ui) { LevelInterface li = named.GetComponentInParent<LevelInterface>(); Engine.PointAt((li ? li.CameraInterface : Board.board.BoardCamera).WorldToScreenPoint(named.transform.position)); return; }
			if (w.Length < 2) { Engine.PointAt(Offscreen); return; }
			BoardTab tab = Board.board ? Board.board.BoardTabinColunaLinha(int.Parse(w[0]), int.Parse(w[1])) : null;
			Engine.PointAt(tab ? Board.board.BoardCamera.WorldToScreenPoint(tab.transform.position) : throw new ArgumentException("No board cell " + rest));
		}

		/// <summary>"drag NAME C R" or "drag NAME TARGET": press on an interface object, drag it over board
		/// cell C R (or an object with a collider) and let go there, with the events Unity's event system sends.</summary>
		static void Drag(string rest)
		{
			string[] w = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			GameObject source = Named(w[0]);
			PointerEventData e = Event(source);
			PointAt(w[0]);
			Deliver(() => { Pointer<IPointerDownHandler>(source, h => h.OnPointerDown(e)); Pointer<IBeginDragHandler>(source, h => h.OnBeginDrag(e)); });
			PointAt(string.Join(' ', w.Skip(1)));
			for (int i = 0; i < 5; i++) Deliver(() => Pointer<IDragHandler>(source, h => h.OnDrag(e)));
			Deliver(() => Pointer<IEndDragHandler>(source, h => h.OnEndDrag(e)));
		}

		static GameObject Named(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy)
			?? throw new ArgumentException("No active object named " + name);

		static PointerEventData Event(GameObject target) => new PointerEventData(EventSystem.current) { pointerPress = target };

		static void Pointer<T>(GameObject target, Action<T> send)
		{
			foreach (T handler in target.GetComponents<T>()) send(handler);
		}
	}
}
