// Stand-in for Rewired's ReInput: the players (ids 0-3) whose actions the host or a test sets; one-frame states clear at frame end.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Always makes four players, ids 0 to 3, on first use; real Rewired takes its players from the
    /// Input Manager setup.
    /// </summary>
    public static class ReInput
    {
        static PlayerHelper _players;

        static ReInput()
        {
            EngineLoop.onFrameEnd += () => _players?.EndFrame();
            EngineLoop.onReset += () => _players = null;
        }

        public static PlayerHelper players => _players ?? (_players = new PlayerHelper());

        public static Data.UserDataStore userDataStore => Object.FindObjectOfType<Data.UserDataStore>();

        public sealed class PlayerHelper
        {
            readonly List<Player> list = new List<Player>();

            internal PlayerHelper()
            {
                for (int i = 0; i < 4; i++) list.Add(new Player(i));
            }

            public IList<Player> Players => list.AsReadOnly();

            public Player GetPlayer(int playerId)
            {
                foreach (var player in list)
                    if (player.id == playerId) return player;
                return null;
            }

            internal void EndFrame()
            {
                foreach (var player in list) player.EndFrame();
            }
        }
    }
}
