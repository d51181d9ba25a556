// Stand-in for Managed DirectX (namespace Microsoft.DirectX.Direct3D, Direct3DX): an effect file.
// It compiles nothing: it learns from the file the techniques, their passes and the parameters
// declared at its top level, and keeps what is set. On Windows the real assemblies replace this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.DirectX.Direct3D
{
	public class Include { }
	public class EffectPool { }

	/// <summary>
	/// An effect read from a file: its techniques with their pass counts and its parameters.
	/// </summary>
	public class Effect
	{
		#region Fields
		// A top-level declaration starts at the line's first column: "float4x4 name;", "texture name;",
		// "float name = 1;". A function has a bracket after its name, a struct no ';' or '='.
		private static readonly Regex parameterDeclaration = new Regex(@"^(?:uniform\s+)?\w+\s+(\w+)\s*(?::\s*\w+\s*)?[;=]", RegexOptions.Multiline);
		private static readonly Regex techniqueDeclaration = new Regex(@"\btechnique\s+(\w+)");
		private static readonly Regex passDeclaration = new Regex(@"\bpass\s+\w+");

		private readonly Dictionary<string, int> passCounts = new Dictionary<string, int>();
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		// Per technique, the values that its pass last drew with, as they stood at BeginPass.
		private readonly Dictionary<string, Dictionary<string, object>> passValues = new Dictionary<string, Dictionary<string, object>>();
		private string technique;
		#endregion

		private Effect(string source)
		{
			foreach (Match declaration in parameterDeclaration.Matches(source))
				if (declaration.Groups[1].Value != "technique")
					values[declaration.Groups[1].Value] = null;

			MatchCollection techniques = techniqueDeclaration.Matches(source);
			for (int i = 0; i < techniques.Count; i++)
			{
				int end = (i + 1 < techniques.Count) ? techniques[i + 1].Index : source.Length;
				string body = source.Substring(techniques[i].Index, end - techniques[i].Index);
				passCounts[techniques[i].Groups[1].Value] = passDeclaration.Matches(body).Count;
			}
			if (techniques.Count > 0)
				technique = techniques[0].Groups[1].Value;
		}

		/// <summary>
		/// Reads the effect file; a missing file throws.
		/// </summary>
		public static Effect FromFile(Device device, string sourceDataFile, Include includeFile, string skipConstants, ShaderFlags flags, EffectPool pool)
		{
			return new Effect(File.ReadAllText(sourceDataFile));
		}

		/// <summary>
		/// The current technique; one that the file does not declare throws.
		/// </summary>
		public string Technique
		{
			get { lock (values) return technique; }
			set
			{
				lock (values)
				{
					if (!passCounts.ContainsKey(value))
						throw new DirectXException("The effect declares no technique " + value + ".");
					technique = value;
				}
			}
		}

		/// <summary>
		/// Keeps the value of a parameter; one that the file does not declare throws.
		/// </summary>
		public void SetValue(string parameter, object value)
		{
			lock (values)
			{
				if (!values.ContainsKey(parameter))
					throw new DirectXException("The effect declares no parameter " + parameter + ".");
				values[parameter] = value;
			}
		}

		/// <summary>
		/// Starts the current technique and gives its number of passes.
		/// </summary>
		public int Begin(FX flags)
		{
			lock (values) return passCounts[technique];
		}

		/// <summary>
		/// Starts a pass of the current technique with the values set so far.
		/// </summary>
		public void BeginPass(int pass)
		{
			lock (values) passValues[technique] = new Dictionary<string, object>(values);
		}

		#region Drawing (taken, draws nothing)
		public void EndPass() { }
		public void End() { }
		#endregion
	}
}
