using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class Smoke
{
    readonly ITestOutputHelper o;
    public Smoke(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Stage2Runs()
    {
        Play.Stage(2);
        PadreBoss p = Play.One<PadreBoss>();
        for (int i = 0; i < 40; i++)
        {
            Play.Frames(30);
            o.WriteLine($"{Time.time:0.0} padre {p.transform.position} {p.vidaPadre} prego {Play.Prego.transform.position} {Play.Prego.characterProperties.currentHP} crosses {Play.All<CruzCadente>().Length} anim {Play.State(p)} waves {Play.All<ControlaWave>().Length}");
        }
    }
}
