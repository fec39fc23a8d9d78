// Stand-in for UnityEngine.SceneManagement: scenes loaded by name through Engine.SceneBuilder.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	internal sealed class SceneData
	{
		static int s_NextHandle;
		public readonly int handle = ++s_NextHandle;
		public readonly string name;
		public readonly int buildIndex;
		public bool isLoaded = true;
		public bool isDDOL;
		public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
	}

	public struct Scene
	{
		internal readonly SceneData m_Data;
		internal Scene(SceneData d) { m_Data = d; }
		public int handle { get { return m_Data == null ? 0 : m_Data.handle; } }
		public string name { get { return m_Data == null ? null : m_Data.name; } }
		/// <summary>
		/// Built from the name under a fixed Assets/Scenes folder, where Unity gives the scene
		/// file's real path.
		/// </summary>
		public string path { get { return m_Data == null ? "" : "Assets/Scenes/" + m_Data.name + ".unity"; } }
		public int buildIndex { get { return m_Data == null ? -1 : m_Data.buildIndex; } }
		public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }
		public bool IsValid() { return m_Data != null; }
		public int rootCount { get { return GetRootGameObjects().Length; } }
		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> l = new List<GameObject>();
			if (m_Data == null) return l.ToArray();
			foreach (GameObject go in Engine.LiveGameObjects())
				if (go.m_Scene == m_Data && (object)go.m_Transform.m_Parent == null) l.Add(go);
			return l.ToArray();
		}
		public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
		public override bool Equals(object o) { return o is Scene && ((Scene)o).m_Data == m_Data; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		/// Stand-in: scene names in build order, for buildIndex and LoadScene(int). Optional.
		public static List<string> BuildScenes = new List<string>();

		internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
		internal static int BuildIndexOf(string name) { return BuildScenes.IndexOf(name); }
		internal static void RaiseLoaded(SceneData s, LoadSceneMode mode)
		{
			Action<Scene, LoadSceneMode> h = sceneLoaded;
			if (h != null) foreach (Action<Scene, LoadSceneMode> d in h.GetInvocationList())
				try { d(new Scene(s), mode); } catch (Exception e) { Debug.LogException(e); }
		}
		internal static void RaiseUnloaded(SceneData s)
		{
			Action<Scene> h = sceneUnloaded;
			if (h != null) foreach (Action<Scene> d in h.GetInvocationList())
				try { d(new Scene(s)); } catch (Exception e) { Debug.LogException(e); }
		}
		internal static void RaiseActiveChanged(SceneData a, SceneData b)
		{
			Action<Scene, Scene> h = activeSceneChanged;
			if (h != null) try { h(new Scene(a), new Scene(b)); } catch (Exception e) { Debug.LogException(e); }
		}

		public static int sceneCount { get { return Engine.s_Scenes.Count; } }
		public static int sceneCountInBuildSettings { get { return BuildScenes.Count; } }
		public static Scene GetActiveScene() { return new Scene(Engine.s_ActiveScene); }
		public static bool SetActiveScene(Scene scene)
		{
			if (scene.m_Data == null || !Engine.s_Scenes.Contains(scene.m_Data)) return false;
			SceneData old = Engine.s_ActiveScene;
			Engine.s_ActiveScene = scene.m_Data;
			RaiseActiveChanged(old, scene.m_Data);
			return true;
		}
		public static Scene GetSceneAt(int index) { return new Scene(Engine.s_Scenes[index]); }
		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData s in Engine.s_Scenes) if (s.name == name) return new Scene(s);
			return new Scene(null);
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Engine.QueueSceneOp(new Engine.SceneOp { load = true, name = sceneName, mode = mode });
		}
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= BuildScenes.Count) { Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded"); return; }
			LoadScene(BuildScenes[sceneBuildIndex], mode);
		}
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.QueueSceneOp(new Engine.SceneOp { load = true, name = sceneName, mode = mode, op = op });
			return op;
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex < 0 || sceneBuildIndex >= BuildScenes.Count ? "" : BuildScenes[sceneBuildIndex]); }

		public static bool UnloadScene(string sceneName) { return UnloadSceneAsync(sceneName) != null; }
		public static bool UnloadScene(Scene scene) { return UnloadSceneAsync(scene) != null; }
		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (scene.m_Data == null || !Engine.s_Scenes.Contains(scene.m_Data)) { Debug.LogError("Scene to unload is invalid"); return null; }
			AsyncOperation op = new AsyncOperation();
			Engine.QueueSceneOp(new Engine.SceneOp { load = false, scene = scene.m_Data, op = op });
			return op;
		}
	}
}
