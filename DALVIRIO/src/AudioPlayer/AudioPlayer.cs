/*
 * Names the game's sounds. Soundtrack lists every track and effect plus None, while MusicKey and
 * EffectKey split the same names into a music group and an effect group.
 */
using Microsoft.DirectX.AudioVideoPlayback;
using Microsoft.DirectX;

using MyAssembly = System.Reflection.Assembly;

namespace DALVIRIO.AudioPlayer
{
  public enum Soundtrack {HubBackMusic, ReadyToGo, GamePlayMusic, GamePlayScores, None
                                , JoinHangout, Laser, Conveyor, Pusher, BoardSwapInOut
                                , }

  enum MusicKey { HubBackMusic, ReadyToGo, GamePlayMusic, GamePlayScores }
  enum EffectKey { JoinHangout, Laser, Conveyor, Pusher, BoardSwapInOut }
}
