using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class EnemyTests : SceneTest
{
    readonly ITestOutputHelper o;
    public EnemyTests(ITestOutputHelper o) { this.o = o; }

    [Theory]
    [InlineData(0)] [InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)] [InlineData(6)]
    public void Probe(int i)
    {
        var sw = new StringWriter(); var old = Console.Out; Console.SetOut(sw);
        try {
        Load("Stage 1");
        var ws = Find<WaveSpawner>(); ws.enabled = false; ws.state = WaveSpawner.SpawnState.WAITING;
        var pc = Find<PlayerController>();
        pc.immunityTime = 0.1f;
        var prefab = EnemyPrefabs.Bosses()[i];
        var e = UnityEngine.Object.Instantiate(prefab, new Vector3(0, 5, 0), Quaternion.identity);
        foreach (var mb in e.GetComponents<MonoBehaviour>()) { var f = mb.GetType().GetField("stateDuration"); if (f != null) f.SetValue(mb, 3f); }
        var ec = e.GetComponent<EnemyControl>();
        var sr = e.transform.GetChild(0).GetComponent<SpriteRenderer>();
        var shieldAnim = e.GetComponentsInChildren<Animator>().FirstOrDefault();
        for (int t = 0; t < 40 && e; t++) {
            Host.Seconds(0.25f);
            var shots = UnityEngine.Object.FindObjectsOfType<EnemyProjectile>().GroupBy(p => p.name).Select(g => g.Key + ":" + g.Count());
            var lasers = e.GetComponentsInChildren<LineRenderer>().Where(l => l.enabled).Select(l => l.name);
            var modes = e.GetComponent<LaserEnemyBOSS>() ? string.Join(",", e.GetComponent<LaserEnemyBOSS>().modeObjects.Where(m => m.activeSelf).Select(m => m.name)) : "";
            o.WriteLine($"t={(t+1)*0.25f} {e.name} pos={e.transform.position} sprite={sr.sprite?.name} shield={(shieldAnim ? shieldAnim.GetBool("SHIELDED").ToString() : "-")} hp={pc.health} shots={string.Join(",", shots)} lasers={string.Join(",", lasers)} {modes}");
        }
        } finally { Console.SetOut(old); var s = sw.ToString(); o.WriteLine(s.Substring(0, Math.Min(3000, s.Length))); }
    }
}
