using System;

namespace TORRERIA.AnR
{
    /// <summary>
    /// Actions and reactions of a robot. Player.computeAnR applies its own names; the names
    /// MasterLogic and PlayerReplay use are aliases of the computeAnR name with the same effect.
    /// The bits give the families MasterLogic tests: robot move (a &amp; 0x2100) == 0x2100, robot
    /// rotation (a &amp; 0x2E00) &gt;= 0x2200, push (a &amp; 0x8140) == 0x8140, convey
    /// (a &amp; 0x8420) == 0x8420, conveyor turn (a &amp; 0x84C0) &gt;= 0x8440. Every value fits
    /// in 16 bits.
    /// </summary>
    public enum AnRType
    {
        NoMoves = 0x0000,
        Nothing = NoMoves,
        TCHAO_PAUSE = NoMoves,

        // robot moves
        Walk = 0x2101,
        Move_Ahead = Walk,
        SAUTER_A_CLOCHE_PIED = Walk,
        LEVER_COURIR_SAUTER_NO_PREREQUIS = Walk,
        WalkBwd = 0x2102,
        Move_Rear = WalkBwd,
        SautGoP45Av = 0x2111,
        SautGoP45Ar = 0x2112,
        SautDrP45Av = 0x2113,
        SautDrP45Ar = 0x2114,

        // robot rotations
        RotRight = 0x2201,
        RotLeft = 0x2202,
        Face2Face = 0x2203,
        Back2Back = 0x2204,
        FuiteDiagGauche = 0x2205,
        FuiteDiagDroite = 0x2206,
        RiquiquiDrt = 0x2207,
        VIREUR_D_ANGLE_45_DX = RiquiquiDrt,
        RiquiquiGch = 0x2208,
        VIREUR_D_ANGLE_45_SX = RiquiquiGch,

        // pushes: one square to the robot's front, rear, left, right
        SautGoP90Av = 0x8141,
        Push_Front = SautGoP90Av,
        SautGoP90Ar = 0x8142,
        Push_Rear = SautGoP90Ar,
        SautGoM22 = 0x8144,
        Push_Left = SautGoM22,
        SautDrM22 = 0x8148,
        Push_Right = SautDrM22,

        // conveyors: one square to the robot's front, rear, left, right
        SautDrP90Av = 0x8421,
        Convey_Front = SautDrP90Av,
        SautDrP90Ar = 0x8422,
        Convey_Rear = SautDrP90Ar,
        SautGoM45 = 0x8424,
        Convey_Left = SautGoM45,
        SautDrM45 = 0x8428,
        Convey_Right = SautDrM45,

        // conveyor bends
        CoudeDrt = 0x8441,
        Convey_TurnLeft = CoudeDrt,
        CoudeGch = 0x8442,
        Convey_TurnRight = CoudeGch,

        // hustles and hits
        IGotWalled = 0x1001,
        Hustle_Wall = IGotWalled,
        Hustle_McndFront = 0x1002,
        Hustle_McndRear = 0x1003,
        IGotNailedTheFace = 0x1011,
        Laser_Front = IGotNailedTheFace,
        IGotNailedTheBack = 0x1012,
        Laser_Rear = IGotNailedTheBack,
        IGotFistLeft = 0x1013,
        Laser_Left = IGotFistLeft,
        IGotFistRight = 0x1014,
        Laser_Right = IGotFistRight,
        IGotPowerPrise = 0x1015,
        WalkToXmoveEnergy = 0x1016,
        IAmTrapped = 0x1017,
        IHitAHoleInTheGround = 0x1021,
        Pothole = IHitAHoleInTheGround,

        // enrichments
        OneStepToTheFrontAndGetOneEnergy = 0x4001,
        Enrichment_Energiser1 = OneStepToTheFrontAndGetOneEnergy,
        OneStepToTheFrontAndGetTwoEnergies = 0x4002,
        Enrichment_Energiser2 = OneStepToTheFrontAndGetTwoEnergies,
        ISleepAWhile = 0x4003,
        Enrichment_Standby = ISleepAWhile,
        ANewStart = 0x4004,
        Enrichment_WakeUp = ANewStart,
        IfoundTheLaw1 = 0x4011,
        Enrichment_LawRed = IfoundTheLaw1,
        IfoundTheLaw2 = 0x4012,
        Enrichment_LawGreen = IfoundTheLaw2,
        IfoundTheLaw3 = 0x4013,
        Enrichment_LawBlue = IfoundTheLaw3,
        IDoneMyQuest = 0x4020,
        Enrichment_QuestAchieved = IDoneMyQuest,
    }

    public static class AnR
    {
        /// <summary>
        /// Offset of a jump, in 45° steps, that Player.computeAnR adds to FacingTo + 2: 6 moves to
        /// the robot's front, 2 to its rear, 0 to its left, 4 to its right.
        /// </summary>
        public static Windrose GetWindroseFrom(AnRType anr)
        {
            switch (anr)
            {
                case AnRType.SautGoP45Av: return (Windrose)7;
                case AnRType.SautGoP45Ar: return (Windrose)1;
                case AnRType.SautDrP45Av: return (Windrose)5;
                case AnRType.SautDrP45Ar: return (Windrose)3;
                case AnRType.SautGoP90Av:
                case AnRType.SautDrP90Av: return (Windrose)6;
                case AnRType.SautGoP90Ar:
                case AnRType.SautDrP90Ar: return (Windrose)2;
                case AnRType.SautGoM22:
                case AnRType.SautGoM45: return (Windrose)0;
                case AnRType.SautDrM22:
                case AnRType.SautDrM45: return (Windrose)4;
                default: return Windrose.None;
            }
        }
    }
}
