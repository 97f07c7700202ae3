using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class StageJobs2Tests : SceneTest
{
    readonly ITestOutputHelper output;
    public StageJobs2Tests(ITestOutputHelper o) { output = o; }

    [Theory]
    [InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)]
    public void Probe(int seed)
    {
        Random.InitState(seed);
        SceneManager.LoadScene("Stage 1");
        var music = Find<MusicManager>();
        foreach (var t in music.tracks) t.clip.length = 1f;
        var order = new List<int>();
        var was = new bool[3];
        Host.RunUntil(() =>
        {
            for (int i = 0; i < 3; i++) { bool p = music.tracks[i].isPlaying; if (p && !was[i]) order.Add(i); was[i] = p; }
            return order.Count >= 9;
        }, 20f);
        output.WriteLine(string.Join(" ", order));
    }
}
