/*
 * Tests the board rules against the running program. The round test adds three replay players,
 * runs a real round and reads the recorded movements slot by slot. The other game tests load the
 * rules game with computer players, place robots by hand, and call the logic's resolution steps or
 * the robots' own performMovement. Resolve gives every player fresh cloned positions and empty
 * records, puts the given actions in the acting player's pending record, and calls a private step
 * by reflection. The cell-index test needs only a Board object, not the program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALVIRIO;
using DALVIRIO.Logic;
using DR2DSTG_LIB.Strategy;
using TORRERIA;
using TORRERIA.AnR;
using Xunit;

namespace DR2D.Tests
{
    /// <summary>
    /// The rules the rounds rest on, on the rules board: the replay players' scripts in a real
    /// round, and the logic's own resolution steps on robots placed by hand.
    /// </summary>
    public class BoardRulesTests
    {
        /// <summary>
        /// Loads a fresh copy of the rules game and adds count computer players. It waits until the
        /// hub reports exactly that many before returning the list, so the caller's indexes refer
        /// to registered players.
        /// </summary>
        static List<Player> LoadWithIA(int count)
        {
            PlayPage.Load(PlayPage.CopyGame("data", "rules.xgp"));
            for (int i = 0; i < count; i++) PlayPage.Click("_addIA");
            PlayPage.WaitFor(() => MainApp.PlayersHub.PlayersCount == count);
            return PlayPage.Players;
        }

        /// <summary>
        /// Sets the square and facing on the Player directly, without the logic. Resolve clones
        /// SpacialLocalization, so this placement is the position a step starts from.
        /// </summary>
        static void Place(Player p, int x, int y, Windrose facing)
        {
            p.LocXY = new Location((ushort)x, (ushort)y);
            p.FacingTo = facing;
        }

        /// <summary>
        /// Runs one of the logic's private resolution steps (performMovements or
        /// performBoardMovements) for ply with the given pending actions; returns the positions
        /// and the records.
        /// </summary>
        static Tuple<Dictionary<Player, SpacialPosition>, Dictionary<Player, IMovement>> Resolve(string step, Player ply, params AnRType[] actions)
        {
            // The steps work on clones, so the players' own LocXY stay where Place put them.
            // Results are read from geopos, and the real robot moves only when a test calls
            // performMovement.
            var geopos = PlayPage.Players.ToDictionary(p => p, p => p.SpacialLocalization.Clone());
            // Every player gets an empty incoming and outgoing record, because a step may write to
            // another robot's record, as the push test reads movOut for the pushed robot.
            var movIn = PlayPage.Players.ToDictionary(p => p, p => (IMovement)new Movement());
            var movOut = PlayPage.Players.ToDictionary(p => p, p => (IMovement)new Movement());
            movIn[ply].AddRange(actions);
            // Looked up by name among non-public instance methods. If the name matches no such
            // method, m is null and the Invoke below throws.
            MethodInfo m = typeof(MasterLogic).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic);
            object[] args = { ply, geopos, movIn, movOut };
            // Calls repeat while ply still has pending actions and the step returns true. The
            // empty body is enough because the step's effects land in the dictionaries held in
            // args, and those same dictionaries are returned.
            while (movIn[ply].Count > 0 && (bool)m.Invoke(PlayPage.Logic, args)) { }
            return Tuple.Create(geopos, movOut);
        }

        [Fact]
        public void InARoundAPusherActsAfterSlot2ALaserHitsAFacingRobotAndALawCountsAtSlot5()
        {
            PlayPage.Load(PlayPage.CopyGame("data", "rules.xgp"));
            try
            {
                for (int i = 0; i < 3; i++) PlayPage.Click("_addReplay");
                GamePlay game = PlayPage.Logic._gamePlay;
                // The law squares are set before _start so that the quest begins with them. The
                // red law sits on the square replay 3 starts on, per the comment below.
                game.LawTilesLoc[TileType.Law_Red] = new Location(4, 11);
                game.LawTilesLoc[TileType.Law_Green] = new Location(1, 12);
                game.LawTilesLoc[TileType.Law_Blue] = new Location(2, 12);
                PlayPage.Click("_start");
                PlayPage.WaitForRound(2);
                // Pausing once round 2 is under way leaves round 1 complete in MovementsHistory.
                PlayPage.Click("_pause");

                // round1[k] is read as replay k's entry. Its Item2.Movements holds one list per
                // slot, so Movements[0] is slot 1 and Movements[4] is slot 5.
                var round1 = game.MovementsHistory[0];
                // Replay 1 walks from (6,5) onto the pusher at (5,4), which shoves it north
                // after slot 2 only.
                Assert.Contains(AnRType.Walk, round1[1].Item2.Movements[0]);
                Assert.DoesNotContain(AnRType.Push_Right, round1[1].Item2.Movements[0]);
                Assert.Contains(AnRType.Push_Right, round1[1].Item2.Movements[1]);
                // (5,4) shoved one square north is (5,3), so y decreases going north on this
                // board.
                Assert.Equal(new Location(5, 3), PlayPage.Players.Single(p => p.UniqueId == 1).LocXY);
                // Replay 2 at (9,1) faces the westward beam from (12,1) only at slot 5.
                Assert.DoesNotContain(AnRType.Laser_Front, round1[2].Item2.Movements[0]);
                Assert.Contains(AnRType.Laser_Front, round1[2].Item2.Movements[4]);
                // Replay 3 stands on the red law from the start; it counts at slot 5.
                Assert.DoesNotContain(AnRType.Enrichment_LawRed, round1[3].Item2.Movements[3]);
                Assert.Contains(AnRType.Enrichment_LawRed, round1[3].Item2.Movements[4]);
                // PlyTracking is indexed by player id, and replay 3's red law is recorded by the
                // end of round 1.
                Assert.True(game.PlyTracking[3].HasAcquiredLaw(LawAcq.red));
            }
            finally { PlayPage.StopGame(); }
        }

        /// <summary>
        /// Robot 0 at (7,8) walks east into a wall. Robot 1 at (1,1) walks west off the board,
        /// since columns start at 1. Both clones stay on their squares, and each record holds a
        /// single Hustle_Wall.
        /// </summary>
        [Fact]
        public void ARobotWalkingIntoAWallOrOffTheBoardIsWalledAndStays()
        {
            List<Player> players = LoadWithIA(2);
            try
            {
                Place(players[0], 7, 8, Windrose.East);
                Place(players[1], 1, 1, Windrose.West);
                var walled = Resolve("performMovements", players[0], AnRType.Walk);
                Assert.Equal(new Location(7, 8), walled.Item1[players[0]].LocXY);
                Assert.Equal(new[] { AnRType.Hustle_Wall }, walled.Item2[players[0]].ToArray());
                var off = Resolve("performMovements", players[1], AnRType.Walk);
                Assert.Equal(new Location(1, 1), off.Item1[players[1]].LocXY);
                Assert.Equal(new[] { AnRType.Hustle_Wall }, off.Item2[players[1]].ToArray());
            }
            finally { PlayPage.StopGame(); }
        }

        /// <summary>
        /// A walk east from (2,2) onto (3,2) shoves the robot there to (4,2) without turning it.
        /// Its record is Push_Right because, for a robot facing north, east is to its right.
        /// </summary>
        [Fact]
        public void ARobotPushesAnotherToItsSide()
        {
            List<Player> players = LoadWithIA(2);
            try
            {
                Place(players[0], 2, 2, Windrose.East);
                Place(players[1], 3, 2, Windrose.North);
                var r = Resolve("performMovements", players[0], AnRType.Walk);
                Assert.Equal(new Location(3, 2), r.Item1[players[0]].LocXY);
                Assert.Equal(new Location(4, 2), r.Item1[players[1]].LocXY);
                Assert.Equal(Windrose.North, r.Item1[players[1]].FacingTo);
                Assert.Equal(new[] { AnRType.Push_Right }, r.Item2[players[1]].ToArray());
                // The pushed robot's own record moves it the same way.
                players[1].performMovement(new Movement(AnRType.Push_Right));
                // players[1] was still at (3,2), because Resolve changed only clones. Applying the
                // record gives the same (4,2) that the resolution computed.
                Assert.Equal(new Location(4, 2), players[1].LocXY);
            }
            finally { PlayPage.StopGame(); }
        }

        /// <summary>
        /// The rules board must hold exactly one conv_eSsO tile, or Single throws. For a robot
        /// facing north at (3,6), the logic answers with a move to the robot's left followed by a
        /// left turn.
        /// </summary>
        [Fact]
        public void AConveyorBendMovesAndTurnsARobot()
        {
            List<Player> players = LoadWithIA(1);
            try
            {
                Place(players[0], 3, 6, Windrose.North);
                DALVIRIO.Games.Tile bend = PlayPage.Logic._gamePlay.GameBoardSelected.AllTiles.Single(t => t.Type == TileType.conv_eSsO);
                var reaction = (Tuple<AnRType, AnRType>)typeof(MasterLogic).GetMethod("computeConveyReaction", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(PlayPage.Logic, new object[] { bend, players[0].SpacialLocalization });
                Assert.Equal(Tuple.Create(AnRType.Convey_Left, AnRType.Convey_TurnLeft), reaction);
                // Both actions are resolved as board movements, and the record keeps them in the
                // order given.
                var r = Resolve("performBoardMovements", players[0], reaction.Item1, reaction.Item2);
                Assert.Equal(new Location(2, 6), r.Item1[players[0]].LocXY);
                Assert.Equal(new[] { AnRType.Convey_Left, AnRType.Convey_TurnLeft }, r.Item2[players[0]].ToArray());
                // The robot applies the round's record: one square to its left, then the turn.
                players[0].performMovement(r.Item2[players[0]]);
                Assert.Equal(new Location(2, 6), players[0].LocXY);
                Assert.Equal(Windrose.West, players[0].FacingTo);
            }
            finally { PlayPage.StopGame(); }
        }

        /// <summary>
        /// The rules board holds one murLaser_EO tile. Its beam stops at the first robot on the
        /// path, so robot 1 at (10,1) is found before robot 0 at (7,1). Both results carry
        /// Windrose.C as their second item.
        /// </summary>
        [Fact]
        public void ALaserHitsTheFirstRobotOnItsPath()
        {
            List<Player> players = LoadWithIA(2);
            try
            {
                Place(players[0], 7, 1, Windrose.North);
                Place(players[1], 10, 1, Windrose.South);
                DALVIRIO.Games.Tile laser = PlayPage.Logic._gamePlay.GameBoardSelected.AllTiles.Single(t => t.Type == TileType.murLaser_EO);
                Assert.Equal(Tuple.Create(new Location(10, 1), Windrose.C), PlayPage.Logic.LocateObstacleOnLaserPath(laser));
                // Moving robot 1 to row 2 takes it off the beam, so robot 0 becomes the obstacle.
                Place(players[1], 10, 2, Windrose.South);
                Assert.Equal(Tuple.Create(new Location(7, 1), Windrose.C), PlayPage.Logic.LocateObstacleOnLaserPath(laser));
            }
            finally { PlayPage.StopGame(); }
        }

        [Fact]
        public void ThreeLawsEndTheQuest()
        {
            List<Player> players = LoadWithIA(1);
            try
            {
                Player p = players[0];
                GamePlay game = PlayPage.Logic._gamePlay;
                // The player is declared to the logic before RefreshQuestStatus is asked about it.
                PlayPage.Logic.DeclareCompetitors(MainApp.PlayersHub.Players);
                game.LawTilesLoc[TileType.Law_Red] = new Location(1, 1);
                game.LawTilesLoc[TileType.Law_Green] = new Location(2, 1);
                game.LawTilesLoc[TileType.Law_Blue] = new Location(3, 1);
                Place(p, 2, 1, Windrose.East);
                // RefreshQuestStatus returns the law newly taken on the player's square. Asked
                // again on the same square it returns nothing, so a law counts once.
                Assert.Equal(LawAcq.green, PlayPage.Logic.RefreshQuestStatus(p));
                Assert.Equal(LawAcq.nothing, PlayPage.Logic.RefreshQuestStatus(p));
                Place(p, 1, 1, Windrose.East);
                Assert.Equal(LawAcq.red, PlayPage.Logic.RefreshQuestStatus(p));
                // Two laws of three do not complete the set.
                Assert.False(game.PlyTracking.AllLawsAcquired(p.UniqueId));
                Place(p, 3, 1, Windrose.East);
                Assert.Equal(LawAcq.blue, PlayPage.Logic.RefreshQuestStatus(p));
                Assert.True(game.PlyTracking.AllLawsAcquired(p.UniqueId));
                // questAchieved is read after the Enrichment_QuestAchieved movement has been
                // applied to the player.
                p.performMovement(new Movement(AnRType.Enrichment_QuestAchieved));
                Assert.True(p.questAchieved);
            }
            finally { PlayPage.StopGame(); }
        }

        [Fact]
        public void AHitTakesOneEnergyAndARobotWithNoneLeftStaysAtZero()
        {
            List<Player> players = LoadWithIA(1);
            try
            {
                Place(players[0], 6, 6, Windrose.North);
                players[0].Energy = 1;
                // One hit takes the energy from 1 to 0. The second hit leaves it at 0, so energy
                // does not go below zero.
                players[0].performMovement(new Movement(AnRType.IGotFistRight));
                Assert.Equal(0, players[0].Energy);
                players[0].performMovement(new Movement(AnRType.IGotFistRight));
                Assert.Equal(0, players[0].Energy);
            }
            finally { PlayPage.StopGame(); }
        }

        [Fact]
        public void AComputerPlayerTurnsEitherWayOrAboutWhicheverWayItWalks()
        {
            List<Player> players = LoadWithIA(1);
            try
            {
                // The same square and facing are used for all 40 requests. The assertions expect
                // these 40 draws to include a walk then a right turn, a backward walk then a left
                // turn, and some pair ending in Face2Face.
                Place(players[0], 6, 6, Windrose.North);
                var moves = new List<Tuple<AnRType, AnRType>>();
                for (int i = 0; i < 40; i++)
                {
                    ICartouche cartouche;
                    ((IStrategy)players[0]).onRoundRequireCartouche(out cartouche);
                    // Only slots holding exactly two actions are kept, as pairs of first and
                    // second action.
                    moves.AddRange(cartouche.Movements.Where(m => m.Count == 2).Select(m => Tuple.Create(m[0], m[1])));
                }
                Assert.Contains(Tuple.Create(AnRType.Walk, AnRType.RotRight), moves);
                Assert.Contains(Tuple.Create(AnRType.WalkBwd, AnRType.RotLeft), moves);
                Assert.Contains(moves, m => m.Item2 == AnRType.Face2Face);
            }
            finally { PlayPage.StopGame(); }
        }

        /// <summary>
        /// A 10 by 8 board has 80 squares. Eighty distinct indices all below 80 means each index
        /// from 0 to 79 is used exactly once, and every index converts back to its own square.
        /// </summary>
        [Fact]
        public void CellIndicesRunRowByRowOnABoardWiderThanHigh()
        {
            var board = new DALVIRIO.Games.Board() { Width = 10, Height = 8 };
            var seen = new HashSet<uint>();
            for (ushort y = 1; y <= 8; y++)
                for (ushort x = 1; x <= 10; x++)
                {
                    uint idx = board.fromXYtoIndex(x, y);
                    Assert.True(seen.Add(idx) && idx < 80);
                    Assert.Equal(new Location(x, y), board.fromIndexToXY(idx));
                }
        }
    }
}
