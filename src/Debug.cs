/*
 * Provides a lazily created singleton graph component and a static Debug class whose logging,
 * assertion and line-drawing methods mirror UnityEngine.Debug. The graph instance is registered by
 * Awake and cleared by OnDestroy, so GetInstance can build a new one after the old one is
 * destroyed. Every Debug method is marked Conditional on UNITY_EDITOR or DEVELOPMENT_BUILD, so
 * calls to it are compiled only into builds that define one of those symbols.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Diagnostics;

public class DebugGraph : MonoBehaviour
{
    static DebugGraph instance;
    Vector2 pos = new Vector2(-0.5f, -0.5f);
    Vector2 size = Vector2.one;
    static Material lineMaterial;
    public float shadowOffset = 1;
    public float SHADE_SCALE = 5;

    /// <summary>
    /// Unity's bool test on a component is false both for null and for a destroyed component, so a
    /// destroyed graph is replaced here by a new GameObject.
    /// </summary>
    public static DebugGraph GetInstance ()
    {
        if(!instance)
        {
            GameObject go = new GameObject("DebugGraph");
	        // AddComponent runs Awake before it returns, and that is what sets instance for the
	        // return below.
	        go.AddComponent<DebugGraph>();
        }
        return instance;
    }

    public void AddData (float sample, int dataSet = 0)
    {
    }

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		// The check keeps a newer instance registered when an older one is destroyed after it.
		if(instance == this) instance = null;
	}
}


//------------------------

public class Debug  {

    /// <summary>
    /// Code in the global namespace that writes Debug unqualified binds to this class, not
    /// UnityEngine.Debug, because types of the enclosing namespace are found before using imports.
    /// When neither symbol is defined, the compiler drops the whole call, argument evaluation
    /// included, so side effects inside the arguments do not happen in such builds.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void Log(object message) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void Log(object message, UnityEngine.Object context) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void LogFormat(string format, params object[] args) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void LogWarning(object message) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void LogWarning(object message, UnityEngine.Object context) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void LogError(object message) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void LogError(object message, UnityEngine.Object context) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void LogErrorFormat(string message, params object[] args) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void LogException(System.Exception e) {
    }

    /// <summary>
    /// As with the log methods, the condition passed to Assert is not evaluated at all in builds
    /// that lack both symbols.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void Assert(bool condition) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void Assert(bool condition, object message) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void Assert(bool condition, string message, UnityEngine.Object context) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void AssertFormat(bool condition, string format, params object[] args) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void DrawLine(Vector3 start, Vector3 end) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void DrawLine(Vector3 start, Vector3 end, Color color) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void DrawRay(Vector3 start, Vector3 dir) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) {
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEVELOPMENT_BUILD")]
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) {
    }


}
