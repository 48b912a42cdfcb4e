/*
 * Tracks, per player, which game laws were acquired and other quest events, stamped with the round
 * and the time since the game started, then ranks players into podium tiers. PlayersTracking owns
 * one QuestsStatus_PlayerTrack per registered id and supplies the clock each track reads, so Start
 * should run before events are recorded. OrderedOnPodium combines each track's law count and
 * earliest law round into a score and builds a WeightedPodium from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DR2DSTG_LIB.Strategy;

namespace DALVIRIO.Logic
{
    /// <summary>
    /// Maps a tier score to the ids of the players who share it, so one tier can hold several
    /// players.
    /// </summary>
    public class WeightedPodium : Dictionary<long, List<ushort>>
    {
        public WeightedPodium(Dictionary<long, List<ushort>> from) : base(from) { }
        /// <summary>
        /// Counts players across all tiers, not tiers: {1995:[1,4], 1000:[2]} gives 3.
        /// </summary>
        public int competitorsCount
        {
            get
            {
                int total = 0;
                foreach (var r in this)
                    total += r.Value.Count;
                return total;
            }
        }
    }

    [Serializable]
    public class PlayersTracking : Dictionary<ushort, QuestsStatus_PlayerTrack>
    {
        DateTime _startDateTime;
        DateTime _stopDateTime;
        protected PlayersTracking(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        public PlayersTracking() : base(8)
        {
            _startDateTime = DateTime.MinValue;
            _stopDateTime = DateTime.MinValue;
        }
        public void Start()
        {
            _startDateTime = DateTime.Now;
        }
        public void Stop()
        {
            _stopDateTime = DateTime.Now;
        }
        /// <summary>
        /// Until Start runs, the start time is DateTime.MinValue, so this is measured from that
        /// minimum.
        /// </summary>
        public TimeSpan ElapsedTime => (DateTime.Now - _startDateTime);
        /// <summary>
        /// Meaningful only after both Start and Stop have run.
        /// </summary>
        public TimeSpan GameDuration => (_stopDateTime - _startDateTime);

        /// <summary>
        /// Removes the players only; the start and stop times are kept.
        /// </summary>
        public void Reset()
        {
            Clear();
        }
        /// <summary>
        /// Dictionary Add throws ArgumentException if this id is already registered.
        /// </summary>
        public void register(ushort playerId)
        {
            Add(playerId, new QuestsStatus_PlayerTrack(this));
        }
        protected void Add(ushort key, QuestsStatus_PlayerTrack value)
        {
            base.Add(key, value);
        }
        public bool AllLawsAcquired(ushort key) => base[key].AllLawsAcquired;
        public WeightedPodium OrderedOnPodium()
        {
            // The score is the law count times 1000 minus the earliest law round, typed long
            // because int minus uint widens. For example, 2 laws first gained in round 5 give
            // 1995, which beats 1 law gained in round 0 (1000). Equal scores share one tier, and
            // the groups are built in descending score order.
            var tiers = (from pl in this.Keys.Select((pl) => { return pl; }) group pl by base[pl].NumberOfAcquiredLaws * 1000 - base[pl].LastRound() into e orderby e.Key descending select e).ToDictionary(g => g.Key, g => g.ToList());
            return new WeightedPodium(tiers);
        }
    }
    public class QuestsStatus_PlayerTrack
    {
        PlayersTracking _parent;
        QuestsStatus_PlayerTrack() { }
        internal QuestsStatus_PlayerTrack(PlayersTracking parent)
        {
            _parent = parent;
            _questEventList = new List<QuestEventMarkup>();
        }

        /// <summary>
        /// True once an event of this law's mapped type is in the list.
        /// </summary>
        public bool HasAcquiredLaw(LawAcq acqLaw) => (_questEventList.Where((e) => { return e._event == LawAcqToQuestEventType(acqLaw); }).Count() > 0);

        /// <summary>
        /// Skips a law that is already recorded, so each law type enters only once through this
        /// path; its energy is stored as -1.
        /// </summary>
        public void RegisterAcquiredLaw(LawAcq acqLaw, uint roundIdx) { if (!HasAcquiredLaw(acqLaw)) register(LawAcqToQuestEventType(acqLaw), roundIdx, -1); }

        /// <summary>
        /// Stamps the event with the parent's ElapsedTime at the moment of the call.
        /// </summary>
        public void register(QuestEventType questEvent, uint roundIdx, int energy)
        {
            _questEventList.Add(new QuestEventMarkup
            {
                _event = questEvent,
                _round = roundIdx,
                _energy = energy,
                _timeSpan = _parent.ElapsedTime
            });
        }

        QuestEventType LawAcqToQuestEventType(LawAcq acqLaw)
        {
            switch (acqLaw)
            {
                case LawAcq.FirstAcquiredLaw: return QuestEventType.Law1Acquired;
                case LawAcq.SecondAcquiredLaw: return QuestEventType.Law2Acquired;
                case LawAcq.ThirdAcquiredLaw: return QuestEventType.Law3Acquired;
                // Any LawAcq value other than the three listed throws.
                default: throw new InvalidCastException("!!!!!!");
            }
        }
        /// <summary>
        /// Counts every law event in the list, including any added directly through register.
        /// </summary>
        public int NumberOfAcquiredLaws => _questEventList.Where((e) => { return e._event == QuestEventType.Law1Acquired || e._event == QuestEventType.Law2Acquired || e._event == QuestEventType.Law3Acquired; }).Count();
        public bool AllLawsAcquired => NumberOfAcquiredLaws == 3;
        /// <summary>
        /// Ascending order with FirstOrDefault yields the smallest round among law events, and 0
        /// when there are none.
        /// </summary>
        public uint LastRound()
        {
            return _questEventList.Where((e) => { return e._event == QuestEventType.Law1Acquired || e._event == QuestEventType.Law2Acquired || e._event == QuestEventType.Law3Acquired; }).OrderBy((e) => { return e._round; }).Select((e) => { return e._round; }).FirstOrDefault();
        }
        List<QuestEventMarkup> _questEventList;
    }
    class QuestEventMarkup
    {
        public QuestEventType _event;
        public uint _round;
        public int _energy;
        public TimeSpan _timeSpan;
    }
}
