// The start's runner: does the Unity player's part. It loads the scene's root objects from
// Assets/Main.json, instantiates them and runs the engine stand-in's frames, driven by console
// commands (wait, press, hold, release, axis, mouse, click, button, dump). Tests use it too.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public class GameRunner
{
    readonly TextWriter mOut;

    public GameRunner(string projectRoot, TextWriter output)
    {
        mOut = output;
        Debug.Out = output;
        Application.ProjectRoot = projectRoot;
        EngineLoop.Reset();
    }

    public bool Quit { get { return EngineLoop.QuitRequested; } }

    /// <summary>Loads the scene: every root object of Assets/Main.json, instantiated as Unity loads a scene.</summary>
    public void LoadScene()
    {
        EngineLoop.LoadScene(Path.Combine(Application.dataPath, "Main.json"));
    }

    public void Frames(int n)
    {
        for (int i = 0; i < n && !Quit; i++) EngineLoop.Frame();
    }

    /// <summary>Runs the commands until their end or until the game quits.</summary>
    public void Run(TextReader input)
    {
        string line;
        while (!Quit && (line = input.ReadLine()) != null) Execute(line);
    }

    public void Execute(string line)
    {
        string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return;
        try
        {
            switch (a[0])
            {
                case "wait": Frames(a.Length > 1 ? int.Parse(a[1]) : 1); break;
                case "press": Input.Press(Key(a[1])); Frames(1); break;
                case "hold": Input.Hold(Key(a[1])); break;
                case "release": Input.Release(Key(a[1])); break;
                case "axis": Input.SetAxis(a[1], float.Parse(a[2], System.Globalization.CultureInfo.InvariantCulture)); break;
                case "mouse": Input.SetMousePosition(new Vector3(float.Parse(a[1]), float.Parse(a[2]), 0f)); break;
                case "click": Click(Find(a[1])); break;
                case "button": PressButton(Find(a[1], true), a[2]); break;
                case "dump": mOut.Write(Dump()); break;
                default: mOut.WriteLine("? unknown command: " + a[0]); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is InvalidOperationException)
        {
            mOut.WriteLine("? " + line.Trim() + ": " + e.Message);
        }
    }

    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

    /// <summary>An active object by its hierarchy path from a scene root, e.g. GameMgr/MenuScene/LeftBtn;
    /// with includeInactive an inactive one too, as the inspector shows it.</summary>
    public static GameObject Find(string path, bool includeInactive = false)
    {
        string[] parts = path.Split(new[] { '/' }, 2);
        foreach (GameObject root in EngineLoop.AllRoots())
        {
            if (root.name != parts[0] || !(root.activeInHierarchy || includeInactive)) continue;
            Transform t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
            if (t != null && (t.gameObject.activeInHierarchy || includeInactive)) return t.gameObject;
        }
        throw new ArgumentException("no " + (includeInactive ? "" : "active ") + "object at " + path);
    }

    /// <summary>An NGUI click as UICamera delivers it: OnPress(true), OnPress(false), OnClick.</summary>
    public void Click(GameObject go)
    {
        go.SendMessage("OnPress", true);
        Frames(1);
        go.SendMessage("OnPress", false);
        go.SendMessage("OnClick");
        Frames(1);
    }

    /// <summary>An inspector button: only a method that a [Button] field of the component names. As in
    /// the inspector, the object may be inactive.</summary>
    public void PressButton(GameObject go, string method)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (ButtonAttribute b in f.GetCustomAttributes<ButtonAttribute>())
                    {
                        if (b.MethodName != method) continue;
                        MethodInfo m = FindMethod(c.GetType(), method);
                        if (m == null) throw new InvalidOperationException(c.GetType().Name + " has no method " + method);
                        mOut.WriteLine("button " + c.GetType().Name + "." + method);
                        try { m.Invoke(c, null); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                        return;
                    }
        }
        throw new InvalidOperationException("no [Button] names " + method + " on " + go.name);
    }
    static MethodInfo FindMethod(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null) return m;
        }
        return null;
    }

    /// <summary>The active hierarchy: names, components, label texts, playing audio, renderer textures
    /// (their size), the nodes a rail node leads on to ([rail]node, the way taken first), the rail node
    /// a train wheel is on and how far along it, who drives a train, the HUD's km/h, notch and brake
    /// step, a train camera's mode, a car drifting or derailed, a car in rain, a wheel spark shown and a bogie's brake sound heard.</summary>
    public string Dump()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject root in EngineLoop.AllRoots())
            if (root.activeInHierarchy) DumpTree(root.transform, 0, sb);
        return sb.ToString();
    }
    static void DumpTree(Transform t, int depth, StringBuilder sb)
    {
        sb.Append(' ', depth * 2).Append(t.name).Append(" [");
        bool first = true;
        foreach (Component c in t.GetComponents<Component>())
        {
            if (c is Transform) continue;
            if (!first) sb.Append(", ");
            first = false;
            sb.Append(c.GetType().Name);
            if (c is UILabel l) sb.Append(" \"").Append(l.text.Replace("\n", "\\n")).Append('"');
            if (c is UnityEngine.UI.Text x) sb.Append(" \"").Append(x.text.Replace("\n", "\\n")).Append('"');
            if (c is AudioSource s && s.isPlaying && s.clip != null) sb.Append(" playing ").Append(s.clip.name);
            if (c is AudioSource o && o.OneShotPlaying) sb.Append(" oneshot ").Append(o.lastOneShot);
            if (c is Renderer rd) foreach (Material m in rd.sharedMaterials) if (m != null && m.mainTexture != null) sb.Append(" tex ").Append(m.mainTexture.width).Append('x').Append(m.mainTexture.height);
            if (c is RailLine rl && rl.Next.Count > 0) { sb.Append(" next"); foreach (RailLine n in rl.Next) sb.Append(" [").Append(n.Parent.RailIndex).Append(']').Append(n.name); }
            if (c is TrainWheel w && w.NowRail != null) sb.Append(" on [").Append(w.NowRail.Parent.RailIndex).Append(']').Append(w.NowRail.name).Append(" at ").Append(w.WheelPos.localPosition.z.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            if (c is BtlTrain bt) sb.Append(' ').Append(bt.m_Controll);
            if (c is TrainUI ui) sb.Append(" km ").Append((int)ui.km).Append(" notch ").Append(ui.mNotchPower).Append(" brake ").Append(ui.mBreakePower);
            if (c is TrainCamPos cp) sb.Append(' ').Append((Define.eCamPos)cp.CamPosIndex);
            if (c is TrainBody tb) sb.Append(tb.IsDrift() ? " drift" : "").Append(tb.IsOutRun() ? (tb.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_L_OUT) ? " derailed L" : " derailed R") : "");
            if (c is TrainBodyData td && td.RainRate > 0) sb.Append(" rain");
            if (c is TrackFire tf && tf.mMesh != null && tf.mMesh.enabled) sb.Append(" spark");
            if (c is TrainTrack tt && tt.BrakeSound != null && tt.BrakeSound.isPlaying && tt.BrakeSound.volume > 0) sb.Append(" brake sound");
        }
        sb.Append("]\n");
        foreach (Transform ch in t)
            if (ch.gameObject.activeSelf) DumpTree(ch, depth + 1, sb);
    }
}
