using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
namespace Tests
{
    public class ScratchBlk
    {
        [Fact]
        public void Explore()
        {
            int level = int.Parse(Environment.GetEnvironmentVariable("BLK_LEVEL") ?? "15");
            int moves = int.Parse(Environment.GetEnvironmentVariable("BLK_MOVES") ?? "8");
            var sb = new System.Text.StringBuilder();
            PlayTests.Play(level);
            sb.AppendLine(Player.Commands.BoardText());
            MethodInfo play = typeof(ModeTests).GetMethod("PlayUntil", BindingFlags.Static | BindingFlags.NonPublic);
            for (int i = 0; i < moves; i++)
            {
                int n = (int)play.Invoke(null, new object[] { (Func<bool>)(() => false), 1, null });
                sb.AppendLine("move " + i + " made " + n + " movesLeft " + GameManager.Instance.MissionMgrInstance.GetMovesLeft());
                sb.AppendLine(Player.Commands.BoardText());
                foreach (var e in Engine.Errors) sb.AppendLine("ERR " + e);
                Engine.Errors.Clear();
                if (n == 0) break;
            }
            File.WriteAllText("/tmp/blk-out-" + level + ".txt", sb.ToString());
        }
    }
}
