using System;
using System.IO;
using System.Linq;
using LanreBex;
using Xunit;

/// <summary>The player's commands as a user types them (issue 15): Program reads them from standard input.</summary>
public class PlayerTests
{
    /// <summary>Runs the player on a new game with these command lines; returns what it printed.</summary>
    static string[] Run(params string[] commands)
    {
        Environment.SetEnvironmentVariable("GAME_DATA", Play.NewDir());
        var (input, output) = (Console.In, Console.Out);
        var printed = new StringWriter();
        Console.SetIn(new StringReader(string.Join("\n", commands.Append("quit"))));
        Console.SetOut(printed);
        try
        {
            Program.Main();
        }
        finally
        {
            Console.SetIn(input);
            Console.SetOut(output);
        }
        return printed.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => !l.StartsWith("[")).ToArray();
    }

    [Fact]
    public void CallReachesPublicMethodsOnlyAndAWrongCallIsOneLine()
    {
        var printed = Run("wait 10", "call PurchaseManager.Grant 8", "call IAPProductstTable.GetItem nothing", "call IAPProductstTable.UpdatePrice", "show powerPanel");

        Assert.Equal("no method PurchaseManager.Grant", printed[0]);
        Assert.StartsWith("exception: ", printed[1]);
        Assert.Equal("no method IAPProductstTable.UpdatePrice", printed[2]);
        Assert.Equal("powerPanel: active", printed[3]);    // the player went on
    }

    [Fact]
    public void ClickWithANumberPressesThatObjectOfTheName()
    {
        var printed = Run("wait 10", "click StorageBtnListener", "wait 30", "click storageTab4", "click platePrefab(Clone) 2", "wait 30", "click platePrefab(Clone) 99");

        Assert.Same(MapObjects.mapObjects["6_6_0"], EnterManager.main.selectedMapObject);    // the walk marker, the tab's second plate
        Assert.Equal(new[] { "click: no active platePrefab(Clone) 99" }, printed.Where(l => l != ""));
    }
}
