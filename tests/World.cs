using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A new world for each test, started as the program starts, with its own save file.
public abstract class World : IDisposable {
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
    protected Host host;

    protected void Start(params string[] options) {
        host = new Host(options.Concat(new[] { "--prefs", prefs }).ToArray());
    }

    // Runs the commands as typed; returns what was printed.
    protected List<string> Do(params string[] commands) {
        host.output.Clear();
        foreach (string c in commands) host.Do(c);
        return host.output.ToList();
    }

    protected T Get<T>() where T : Component { return host.Get<T>(); }
    protected GameObject Find(string name) { return host.Find(name); }
    protected string Text(string label) { return Find(label).GetComponent<UILabel>().text; }

    public void Dispose() { File.Delete(prefs); }
}
