// Stand-in for UnityEngine.LayerMask: Unity's built-in layers, and a free layer (8..31) for each other name asked for.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		static readonly string[] s_Names = new string[32];

		static LayerMask()
		{
			s_Names[0] = "Default";
			s_Names[1] = "TransparentFX";
			s_Names[2] = "Ignore Raycast";
			s_Names[4] = "Water";
			s_Names[5] = "UI";
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer > 31) return "";
			lock (s_Names) return s_Names[layer] ?? "";
		}

		// The project's own layers are not known here: a new name takes the next free user layer (-1 when all are taken).
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Names)
			{
				int i = Array.IndexOf(s_Names, layerName);
				if (i >= 0) return i;
				for (i = 8; i < 32; i++)
					if (s_Names[i] == null) { s_Names[i] = layerName; return i; }
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
