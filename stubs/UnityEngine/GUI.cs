// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, Event). Nothing is drawn,
// and the player loop calls no OnGUI and sends no GUI events: Event.current stays null, no control
// is clicked or gets the keyboard focus, so a button answers false and a field or toggle answers
// the value it was given.
namespace UnityEngine
{
	public enum EventType
	{
		KeyDown = 4
	}

	/// <summary>A GUI event: a key pressed, with its key code and character.</summary>
	public class Event
	{
		public static Event current { get; set; }

		public EventType type { get; set; }

		public KeyCode keyCode { get; set; }

		public char character { get; set; }
	}

	public static class GUI
	{
		static string nextControlName = string.Empty;
		static string focusedControlName = string.Empty;

		/// <summary>Names the next control, so that its focus can be asked for by name.</summary>
		public static void SetNextControlName(string name)
		{
			nextControlName = name;
		}

		public static string GetNameOfFocusedControl()
		{
			return focusedControlName;
		}

		public static void Label(Rect position, string text)
		{
		}

		public static string TextField(Rect position, string text)
		{
			return text;
		}
	}

	/// <summary>A width or height asked of a GUILayout control.</summary>
	public class GUILayoutOption
	{
		internal readonly bool isWidth;
		internal readonly float value;

		internal GUILayoutOption(bool isWidth, float value)
		{
			this.isWidth = isWidth;
			this.value = value;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption(true, width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption(false, height);
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		/// <summary>With nothing scrolled, the position stays as given.</summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return text;
		}

		public static string TextArea(string text, params GUILayoutOption[] options)
		{
			return text;
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			return value;
		}
	}
}
