/*
 * Checks that the config bundle loads into the data tables, that heap timers fire, repeat and
 * cancel, and that numbers become little-endian bytes and round-trip through a stream. The
 * assembly-wide attribute turns off test parallelization, so these tests run one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Com.Core.Loader;
using Com.Data;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // The config tables, the timers and the byte order of the messages that every job rests on, run in this process.
    public class BuildTests
    {
        /// <summary>
        /// Runner only hosts coroutines, since StartCoroutine needs a MonoBehaviour on a
        /// GameObject.
        /// </summary>
        class Runner : MonoBehaviour { }

        [Fact]
        public void ConfigTablesLoadFromTheBundleFolder()
        {
            var loader = new AssetBundleLoader(FileUtils.GetAssetBundlePath("cfgdata.assetbundle"), "cfgdata.assetbundle", null, null, false, DownLoadState.Init);
            var runner = new GameObject("runner").AddComponent<Runner>();
            runner.StartCoroutine(loader.LoadAssetBundle());
            // Capped at 100 StandIn.Frame calls, so a load that never finishes fails the assert
            // below instead of hanging the test.
            for (int i = 0; i < 100 && loader.state != DownLoadState.Loaded; i++)
            {
                StandIn.Frame();
            }
            Assert.Equal(DownLoadState.Loaded, loader.state);

            // The tables read from TDataController's bundle, so it must be set before World.cfg
            // and the lookups below.
            TDataController.Instance.assetbundle = loader.assetBundle;
            Assert.True(World.cfg.netTryConnectTime > 0);
            Assert.False(string.IsNullOrEmpty(World.cfg.qqUrl));

            TMap map = TMap.GetData(110001);
            Assert.True(map.maxMapX > map.minMapX);
            // Id 1 has no map row, so a missing id is expected to give null.
            Assert.Null(TMap.GetData(1));
            Assert.Equal("太棒了，进入前三！", TLanguage.GetContent(220002));
            Assert.NotNull(TCheatTool.CheckIsCheatTool("x.com.bamenshenqi.y"));
            Assert.Null(TCheatTool.CheckIsCheatTool("com.android.phone"));
        }

        [Fact]
        public void TimersFireRepeatAndCancel()
        {
            var fired = new List<string>();
            uint once = TimerHeap.AddTimer(30, 0, () => fired.Add("once"));
            uint repeat = TimerHeap.AddTimer(10, 20, () => fired.Add("repeat"));
            uint cancelled = TimerHeap.AddTimer(10, 0, () => fired.Add("cancelled"));
            // It is deleted before any Tick, so its callback must never run.
            TimerHeap.DelTimer(cancelled);
            System.Threading.Thread.Sleep(100);
            TimerHeap.Tick();   // one late tick: the repeat fires once for each interval missed
            // The count is taken after the delete; the second tick must not add to it.
            TimerHeap.DelTimer(repeat);
            int repeats = fired.FindAll(f => f == "repeat").Count;
            System.Threading.Thread.Sleep(50);
            TimerHeap.Tick();

            Assert.Single(fired, "once");
            Assert.DoesNotContain("cancelled", fired);
            Assert.True(repeats >= 5, "due at 10, 30, 50, 70 and 90 ms, fired " + repeats);
            Assert.Equal(repeats, fired.FindAll(f => f == "repeat").Count);
        }

        [Fact]
        public void NumbersTurnIntoLittleEndianBytesAsTheReadersTakeThem()
        {
            // 0x01020304 cut to 2 bytes keeps the lowest two, lowest first: 04 then 03.
            Assert.Equal(new byte[] { 0x04, 0x03 }, Com.Net.NetUtils.Number2Bytes(0x01020304, 2));
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, Com.Net.NetUtils.Number2Bytes(-1, 4));
            // -256 is ...FFFFFF00 in two's complement, so its low three bytes come out as 00 FF
            // FF.
            Assert.Equal(new byte[] { 0x00, 0xFF, 0xFF }, Com.Net.NetUtils.Number2Bytes(-256, 3));

            var data = new System.IO.MemoryStream();
            const ulong big = 0xFEDCBA9876543211UL;   // past 2^53: a double would lose the low bits
            Com.Net.NetUtils.WriteULong(data, big);
            // Rewound so ReadULong reads back the eight bytes just written.
            data.Position = 0;
            Assert.Equal(big, Com.Net.NetUtils.ReadULong(data));
        }
    }
}
