using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

//Die Ersatz-Engine hält statischen Zustand
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FallingCubeTests
{
    /// <summary>
    /// Read on each access, so it follows the cube of the latest Load.
    /// </summary>
    private static Transform Cube => Program.cube.transform;

    public FallingCubeTests()
    {
        // GetTempFileName creates an empty file, which PlayerPrefs reads as no keys at all.
        PlayerPrefs.path = Path.GetTempFileName();
    }

    //Spielt die Zeilen, dann leere Frames bis zur Landung, und gibt deren Ausgabe zurück
    private static string Land(params string[] lines) =>
        lines.Concat(Enumerable.Repeat("", 20)).Select(Program.Frame).First(output => output.Contains("Sound"));

    /// <summary>
    /// Steer(3, -2) gives RightArrow three times, then DownArrow twice; zero on an axis adds no
    /// presses.
    /// </summary>
    private static string[] Steer(int x, int z) =>
        Enumerable.Repeat(x > 0 ? "RightArrow" : "LeftArrow", Math.Abs(x)).Concat(Enumerable.Repeat(z > 0 ? "UpArrow" : "DownArrow", Math.Abs(z))).ToArray();

    //Stapelt Teile in der Mitte, bis eins zu hoch landet
    private static string StackUntilGameOver()
    {
        // The first landing starts the fall with DownArrow, and later pieces get no keys. Each
        // Land frames the 20 empty frames after its lines, more than the 9 a fall from 6 to -2.525
        // needs.
        string output = Land("DownArrow");
        while (!output.Contains("Game Over"))
        {
            output = Land();
        }
        return output;
    }

    [Fact]
    public void StartShowsSavedBestScore()
    {
        Program.Load();
        Assert.DoesNotContain("Beste", Program.Frame(""));
        // Written in the "key=value" line format that PlayerPrefs reads, so the second Start sees
        // a saved score.
        File.WriteAllText(PlayerPrefs.path, "BestPoints=7");
        Program.Load();
        Assert.Contains("Beste Punktzahl: 7", Program.Frame(""));
    }

    [Fact]
    public void DownArrowStartsTheFall()
    {
        Program.Load();
        Assert.Contains("Pfeil nach unten", Program.Frame("LeftArrow"));
        Assert.False(Program.cube.GetComponent<Rigidbody>().useGravity);
        Assert.DoesNotContain("Pfeil nach unten", Program.Frame("DownArrow"));
        Assert.True(Program.cube.GetComponent<Rigidbody>().useGravity);
        // Gravity is switched on in Update, after the physics step of the DownArrow frame, so the
        // first drop from 6 to 5 shows one frame later.
        Assert.Contains("Würfel (0, 5, 0)", Program.Frame(""));
    }

    [Fact]
    public void ArrowKeysSteerWithinBorders()
    {
        Program.Load();
        //Jede Form in abwechselnde Ecken, bis beide langen Teile dran waren
        for (int side = 1, seen = 0; seen != 3; side = -side)
        {
            Vector3 scale = Cube.localScale;
            seen |= (scale.x > 1 ? 1 : 0) | (scale.z > 1 ? 2 : 0);
            Program.Frame("DownArrow");
            Array.ForEach(Steer(3 * side, 3 * side), key => Program.Frame(key));
            // Three presses go past the border: a unit piece stops at ±2, and a piece long along
            // that axis stops at ±1, so side -1 with scale.x > 1 expects -1.
            Assert.Equal(side * (scale.x > 1 ? 1 : 2), Cube.position.x);
            Assert.Equal(side * (scale.z > 1 ? 1 : 2), Cube.position.z);
            Land();
            Program.Frame("Neustarten");
        }
    }

    [Fact]
    public void LandingScoresAndLeavesPlacedCopy()
    {
        Program.Load();
        // The returned frame is the landing frame, which already shows the next piece back at (0,
        // 6, 0).
        Assert.Matches("Punkte: 1 .*Würfel \\(0, 6, 0\\) .* (Blue|Green|Purple|Yellow) .*collisionSound", Land("DownArrow", "RightArrow"));
        GameObject placed = Assert.Single(GameObject.FindGameObjectsWithTag("PlacedCube"));
        // x is 1 from the single RightArrow, and y is the floor rest height -3 + 0.95 / 2.
        Assert.Equal("(1, -2.525, 0) (0.95, 0.95, 0.95) Blue", placed.transform.position + " " + placed.transform.localScale + " " + placed.GetComponent<MeshRenderer>().material.name);
        Assert.Equal(3.92f, Program.cube.GetComponent<Rigidbody>().drag);
    }

    [Fact]
    public void FullBottomLayerDisappears()
    {
        Program.Load();
        Program.Frame("DownArrow");
        //Höhe je Feld in Lagen; jedes Teil fällt auf die niedrigste ebene Stelle
        int[,] height = new int[5, 5];
        int higher = 0;
        string output = "";
        while (!output.Contains("disappearSound"))
        {
            // A long piece covers three cells centred on x (or z), so its centre may only range
            // over 1 to 3.
            int w = Cube.localScale.x > 1 ? 1 : 0;
            int d = Cube.localScale.z > 1 ? 1 : 0;
            // Flat spots sort by height, and uneven ones come after them (100 + top). Among equal
            // spots First takes the lowest x, then the lowest z.
            var place = (from x in Enumerable.Range(w, 5 - 2 * w)
                         from z in Enumerable.Range(d, 5 - 2 * d)
                         let cells = (from i in Enumerable.Range(x - w, 2 * w + 1)
                                      from j in Enumerable.Range(z - d, 2 * d + 1)
                                      select (i, j)).ToArray()
                         let top = cells.Max(c => height[c.i, c.j])
                         orderby cells.Min(c => height[c.i, c.j]) == top ? top : 100 + top
                         select (x, z, cells, top)).First();
            foreach ((int i, int j) in place.cells)
            {
                height[i, j] = place.top + 1;
            }
            // Counts pieces that land above the bottom layer; only these should remain.
            higher += place.top > 0 ? 1 : 0;
            output = Land(Steer(place.x - 2, place.z - 2));
        }
        GameObject[] placed = GameObject.FindGameObjectsWithTag("PlacedCube");
        Assert.Equal(higher, placed.Length);
        // Bottom pieces sit at -2.525, so y > -2 shows that only pieces from higher layers are
        // left.
        Assert.All(placed, p => Assert.True(p.transform.position.y > -2));
    }

    [Theory]
    [InlineData(null, 7)]
    [InlineData(3, 7)]
    [InlineData(100, 100)]
    public void LandingTooHighEndsGameAndSavesBestScore(int? saved, int best)
    {
        if (saved != null)
        {
            PlayerPrefs.SetInt("BestPoints", saved.Value);
        }
        Program.Load();
        Assert.Matches("Punkte: 7 .*gameOverSound", StackUntilGameOver());
        // The sound flags were cleared and Update no longer runs, so the next frame reports no
        // sound.
        Assert.DoesNotContain("Sound", Program.Frame(""));
        Assert.Equal(best, PlayerPrefs.GetInt("BestPoints"));
    }

    [Fact]
    public void NewGameResetsAndSavesBestScore()
    {
        Program.Load();
        Land("DownArrow");
        Assert.Matches("Punkte: 0 .*Beste Punktzahl: 1 .*Platzierte Würfel: 0", Program.Frame("Neustarten"));
        Assert.Equal(4, Program.cube.GetComponent<Rigidbody>().drag);
        Assert.Contains("Würfel (0, 6, 0)", Program.Frame(""));
        StackUntilGameOver();
        // The $ anchors the placed-cube count as the last entry, so no Game Over entry follows the
        // restart.
        Assert.Matches("Beste Punktzahl: 7 .*Platzierte Würfel: 0$", Program.Frame("Neustarten"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        StringWriter output = new StringWriter();
        Console.SetIn(new StringReader("DownArrow\nBeenden\n\n"));
        Console.SetOut(output);
        Program.Main();
        // Only the DownArrow and Beenden frames print; the third line is never read because
        // Beenden leads to quitRequested.
        Assert.Equal(2, output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
    }
}
