using System.Diagnostics;
using System.Linq;
using System.Threading;
using GameUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
public class ScratchHeroList : EngineTest
{
    [Fact]
    public void Scratch()
    {
        var server = new GameServer();
        Program.StartServer(server);
        Engine.ShowScreen = true;
        try
        {
            Scenes.Register();
            SceneManager.LoadScene("Login");
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 5; Thread.Sleep(5)) Frames(1);
            System.Console.WriteLine("=== alias");
            MenuController.Instance.LoginAliasToContinue();
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 3; Thread.Sleep(5)) Frames(1);
            System.Console.WriteLine("=== creating");
            UIHeroCustomizeMenu.Instance.activeIndex = 0;
            UIHeroCustomizeMenu.Instance.CreateCharacter();
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 5; Thread.Sleep(5)) Frames(1);
            foreach (int id in new[] { 1, 2, 3 }) { var sk = DatabaseContainer.Instance.SkillDB.GetSkill(id); HeroInventory.Instance().SetEquippedSkill(sk); }
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 2; Thread.Sleep(5)) Frames(1);
            var db = DatabaseContainer.Instance.SkillDB; HeroInventory.Instance().RefreshEquippedSkill(db.GetSkill(1), db.GetSkill(2), db.GetSkill(3));
            System.Console.WriteLine("=== fight");
            Object.FindObjectOfType<PartyManager>().StartBattleAttempt();
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 3; Thread.Sleep(5)) Frames(1);
            System.Console.WriteLine("=== fight again");
            Object.FindObjectOfType<PartyManager>().StartBattleAttempt();
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 25; Thread.Sleep(5)) Frames(1);
        }
        finally { server.Stop(); Engine.ShowScreen = false; }
    }
}
