/*
 * Runs one level of the game. SetLevel copies a zone's map and object layers and builds
 * forcefields, guns, robots, a lava count and the exit position from the tile codes. Startup,
 * Update and Draw then drive play until Shutdown fades the screen out and Update calls
 * ShutdownComplete on the game state. Update works in one of three modes: a pause menu, a
 * scrollable mini-map, or normal play, where the radiation timer, explosions, overlays, bullets,
 * lava, the exit and robot collisions move forward each frame. The map array is shared state: its
 * low byte picks the tile, the next byte holds a lava subframe and a higher bit is set on ordinary
 * guns, and many methods rewrite it in place. Every sprite is tinted by one colour, blended from
 * startColor to endColor by colourFade, which also sets the pace of the shutdown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Inferno
{
    /// <summary>
    /// Holds all per-level world state, which each SetLevel call rebuilds. The public Add, Damage,
    /// Kill and Test methods let other objects change that state between this class's own update
    /// steps.
    /// </summary>
    public class GameEngine
    {
        /// <summary>
        /// These times are in TimeSpan ticks of 100 nanoseconds, so 10000 ticks is one millisecond.
        /// This one is 16 seconds: the radiation time below which the warning tune plays.
        /// </summary>
        private const long TimeRunningLow = 16 * 1000 * 10000;
        /// <summary>
        /// 125 ms per phase, so an open exit switches between its two tiles eight times a second.
        /// </summary>
        private const long ExitFlashTime = 125 * 10000;
        /// <summary>
        /// Period of the lava animation step, 250 ms; UpdateLava carries any remainder into the
        /// next period.
        /// </summary>
        private const long LavaTickTime = 250 * 10000;
        /// <summary>
        /// The foam frame flips between 0 and 1 every 125 ms of total game time.
        /// </summary>
        private const long FoamTickTime = 125 * 10000;
        /// <summary>
        /// One second of explosions after LoseLife.
        /// </summary>
        private const long DeathTime = 10000000;
        /// <summary>
        /// Two seconds of scattered explosions for KillPlayer; a running explosion shorter than
        /// this can be replaced by a kill.
        /// </summary>
        private const long KillTime = 20000000;
        /// <summary>
        /// A 125 ms explosion when the unshielded player is damaged.
        /// </summary>
        private const long BumpTime = 125 * 10000;
        /// <summary>
        /// Half a second that a menu direction must be held before it starts repeating.
        /// </summary>
        private const long KeyFirstFrequency = 5000000;
        /// <summary>
        /// After the first repeat, a held direction moves the menu every 125 ms.
        /// </summary>
        private const long KeyRepeatFrequency = 125 * 10000;
        /// <summary>
        /// On zone 4 level 1, UpdateColor waits at least these two seconds after the shutdown
        /// starts before the fade begins.
        /// </summary>
        private const long FinalBossTime = 20000000;
        /// <summary>
        /// Counted in UpdateRobots calls, not ticks: after one bump sound, further bump sounds are
        /// blocked for 30 robot updates.
        /// </summary>
        private const int RobotBumpFrames = 30;

        // Object layer values: 1-16 and 45-48 are robots, 41-44 robot turn marks
        // (only up, right, down, left), 27-37, 49 and 50 the pickups that count
        public const int ObjectNone = 0;
        public const int ObjectKeyRed = 17;
        public const int ObjectKeyBlue = 18;        // toggles the yellow beams
        public const int ObjectKeyGreen = 19;
        public const int ObjectKeyGold = 20;        // toggles the blue beams
        public const int ObjectPlayerShield = 21;
        public const int ObjectTime = 22;
        public const int ObjectSpeedup = 23;
        public const int ObjectPower = 24;
        public const int ObjectLaser = 25;
        public const int ObjectAmmo = 26;
        /// <summary>
        /// The eleven part pickups, 27 to 37. SetLevel adds one to pickupTotal for each cell
        /// holding one of these, ObjectExit2 or ObjectExtraLife2.
        /// </summary>
        public const int ObjectPart1 = 27;
        public const int ObjectPart2 = 28;
        public const int ObjectPart3 = 29;
        public const int ObjectPart4 = 30;
        public const int ObjectPart5 = 31;
        public const int ObjectPart6 = 32;
        public const int ObjectPart7 = 33;
        public const int ObjectPart8 = 34;
        public const int ObjectPart9 = 35;
        public const int ObjectPart10 = 36;
        public const int ObjectPart11 = 37;
        public const int ObjectExtraLife1 = 38;
        public const int ObjectEnergy1 = 39;
        public const int ObjectEnergy2 = 40;
        /// <summary>
        /// Values 41 to 44 are the same numbers the note above gives for the robot turn marks.
        /// </summary>
        public const int ObjectExplode1 = 41;
        public const int ObjectExplode2 = 42;
        public const int ObjectTimeOut1 = 43;
        public const int ObjectTimeOut2 = 44;
        public const int ObjectExit2 = 49;
        public const int ObjectExtraLife2 = 50;

        /// <summary>
        /// The order matters. The values index menuItems, Move wraps the cursor between
        /// ReturnToGame and a maximum, and Draw lists the entries below a bound. Without cheat mode
        /// only the first two entries can be reached or shown.
        /// </summary>
        private enum MenuPosition
        {
            ReturnToGame = 0,
            ExitToMainMenu,
            SkipThisArea,
            ExtraLayerOfArmour,
            ExtraShots,
            PlasmaLaser,
            ResetTime,
            TurboThruster,
            PlasmaExtinguisher,
            ElectronShield,
            RedKey,
            YellowKey,
            GreenKey,
            BlueKey,
            /// <summary>
            /// Only a bound for the drawing loop in cheat mode; it has no label and is never
            /// selected.
            /// </summary>
            End,
        }

        /// <summary>
        /// One label per MenuPosition, in the same order, read by casting the position to int. The
        /// trailing spaces give every centred label the same width, so the entries line up under
        /// the cursor ship.
        /// </summary>
        private string[] menuItems =
        {
            "  RETURN TO GAME     ",
            "  EXIT TO MAIN MENU  ",
            "  SKIP THIS AREA     ",
            "  ADD LAYER OF ARMOUR",
            "  50 EXTRA SHOTS     ",
            "  PLASMA LASER       ",
            "  RESET TIME TO FULL ",
            "  TURBO THRUSTER     ",
            "  PLASMA EXTINGUISHER",
            "  ELECTRON SHIELD    ",
            "  TOGGLE RED KEY     ",
            "  TOGGLE YELLOW KEY  ",
            "  TOGGLE GREEN KEY   ",
            "  TOGGLE BLUE KEY    ",
        };

        /// <summary>
        /// Indexed by zone in Startup, so the zone must be 0 to 5. Zones 2 and 3 both play the
        /// Zone3Music tune.
        /// </summary>
        private AudioManager.Tune[] tunes =
        {
            AudioManager.Tune.Zone1Music,
            AudioManager.Tune.Zone2Music,
            AudioManager.Tune.Zone3Music,
            AudioManager.Tune.Zone3Music,
            AudioManager.Tune.Zone4Music,
            AudioManager.Tune.Zone5Music
        };

        /// <summary>
        /// The owning game object; audio, tiles, input, the panel, the whitening effect and zone
        /// data are all reached through it.
        /// </summary>
        private GameMain game;
        private Texture2D buttonA;
        private Texture2D buttonDPad;
        private Texture2D buttonStick;

        /// <summary>
        /// Zone 4 with level 1 selects the boss layout and rules throughout this class, and level
        /// 99 gets its own presence and out-of-time message.
        /// </summary>
        private int zone;
        private int level;
        /// <summary>
        /// Private copy of the tile layer, indexed [x, y]. The low byte is the tile, the second
        /// byte a lava subframe, and bit 16 is set on ordinary guns. Forcefields, the exit, lava
        /// and guns rewrite it during play.
        /// </summary>
        private int[,] map;
        /// <summary>
        /// Private copy of the object layer. Pickups stay in it, while robot codes are set to zero
        /// once SetLevel has turned them into Robot objects.
        /// </summary>
        private int[,] objects;
        private List<Forcefield> forcefields;
        private List<Gun> guns;
        private List<Lava> lava;
        private List<Robot> robots;
        private List<Overlay> overlays;
        private List<Bullet> bullets;
        /// <summary>
        /// Lava tiles not yet fully extinguished. It is counted at load, and the exit opens when it
        /// reaches zero; UpdateExit throws if it goes below zero.
        /// </summary>
        private int lavaCount;
        /// <summary>
        /// Countdown to the next lava animation step, in ticks; it is set to one full period on the
        /// first UpdateLava call.
        /// </summary>
        private long lavaTick;
        private bool lavaTickInitialised;

        private Player player;
        /// <summary>
        /// exitX and exitY are -1 when the level has no exit tile, which makes UpdateExit do
        /// nothing.
        /// </summary>
        private int exitX;
        private int exitY;
        private bool timeWarning;
        /// <summary>
        /// Radiation time left in ticks. Update lowers it by the elapsed time, and coolant pickups
        /// and the reset cheat raise it.
        /// </summary>
        private long timeRemaining;
        /// <summary>
        /// Total game time when the exit opened; the flash phase is measured from it.
        /// </summary>
        private long exitOpenTime;
        private bool exitOpen;
        /// <summary>
        /// How many counted pickups the object layer held at load.
        /// </summary>
        private int pickupTotal;
        private bool shuttingDown;
        /// <summary>
        /// shutdownStart is recorded by the first UpdateColor call after Shutdown. shutdownLength
        /// comes from EndLevel and sets how long the fade waits.
        /// </summary>
        private long shutdownStart;
        private long shutdownLength;
        private bool shutdownTimeSet;
        /// <summary>
        /// Either 0 or 1; chooses the foam texture frame.
        /// </summary>
        private int foamFrame;
        /// <summary>
        /// Set by DamagePlayer and cleared in DrawGame right after the ship is drawn, so the
        /// damaged ship image shows for one drawn frame per hit.
        /// </summary>
        private bool damaged;
        private bool controlsLocked;
        /// <summary>
        /// Explosion state: exploTick and exploAudioTick count Update calls, exploTime is when the
        /// explosion began, and exploTotalTime is how long it lasts. exploScatter spreads the
        /// blasts around the player, and postDeath adds sound and the death whitening.
        /// </summary>
        private bool exploding;
        private int exploTick;
        private int exploAudioTick;
        private long exploTime;
        private long exploTotalTime;
        private bool exploScatter;
        private bool postDeath;
        /// <summary>
        /// Coolant time left in ticks, counted down to zero during play.
        /// </summary>
        private long coolantTime;
        /// <summary>
        /// Robot updates left before another bump sound may play.
        /// </summary>
        private int robotBumpTime;

        private int width;
        private int height;
        private string mapName;

        /// <summary>
        /// gamePaused and gameMap select the pause menu and the mini-map modes in Update and Draw;
        /// at most one is set, because each can only be entered from normal play.
        /// </summary>
        private bool gamePaused;
        private bool gameMap;
        /// <summary>
        /// mapLeft and mapTop are the screen offsets of the main map, recalculated at the start of
        /// every Draw; IsOnScreen and all drawing use them.
        /// </summary>
        private int mapLeft;
        private int mapTop;
        /// <summary>
        /// Screen offsets of the mini-map. Scrolling in Update changes them, and DrawMap clamps
        /// them.
        /// </summary>
        private int miniMapLeft;
        private int miniMapTop;
        private MenuPosition menuPosition;

        /// <summary>
        /// Pause-menu key repeat: downTicks is when the cursor last moved, keyHeld the direction
        /// being held, and keyRepeating shows that the first delay has passed.
        /// </summary>
        private long downTicks;
        private Direction keyHeld;
        private bool keyRepeating;

        /// <summary>
        /// The tint for all drawing is Color.Lerp(startColor, endColor, colourFade), with
        /// colourFade running from 0 to 1.
        /// </summary>
        private float colourFade;
        private Color startColor;
        private Color endColor;

        /// <summary>
        /// The tint saved on entering the pause menu or mini-map, restored on returning to play.
        /// </summary>
        private float oldColourFade;
        private Color oldStartColor;
        private Color oldEndColor;

        /// <summary>
        /// Only stores the game. LoadContent, a Player and SetLevel are needed before Startup,
        /// Update or Draw.
        /// </summary>
        public GameEngine(GameMain game)
        {
            this.game = game;
        }

        /// <summary>
        /// Loads the button pictures drawn in the gaps of the mini-map and pause-menu help text.
        /// </summary>
        public void LoadContent()
        {
            buttonA = game.Content.Load<Texture2D>("Graphics/Buttons/GameA");
            buttonDPad = game.Content.Load<Texture2D>("Graphics/Buttons/GameDPad");
            buttonStick = game.Content.Load<Texture2D>("Graphics/Buttons/GameStick");
        }

        /// <summary>
        /// Resets the tint to plain white, clears the pause and map modes, and clears
        /// shutdownTimeSet so the next shutdown records a fresh start time. It uses zone and
        /// mapName from SetLevel for the tune and presence.
        /// </summary>
        public void Startup()
        {
            shuttingDown = false;
            colourFade = 0.0f;
            startColor = Color.White;
            endColor = Color.White;

            oldColourFade = 0.0f;
            oldStartColor = Color.White;
            oldEndColor = Color.White;

            gamePaused = false;
            gameMap = false;

            shutdownTimeSet = false;

            game.panel.ForceScore();
            UpdatePresence();

            game.audioManager.PlayTune(tunes[zone]);
            game.audioManager.PlaySound(AudioManager.Sound.Teleport);
        }

        /// <summary>
        /// Starts the end of the level. The tint change chosen here, together with shuttingDown,
        /// makes UpdateColor and Update fade out and then call ShutdownComplete.
        /// </summary>
        public void Shutdown()
        {
            if (zone == 4 && level == 1 && GunsRemaining == 0)
            {
                // Teleporting back after destroying the boss
                game.whiten.Start();
            }
            else if (zone == 4 && level == 99)
            {
                // Teleporting back after killing the final boss
                endColor = startColor;
                // Setting endColor to startColor with a full fade holds the tint at startColor.
                // Because colourFade is already 1, the next Update completes the shutdown without
                // waiting for a fade.
                colourFade = 1.0f;
            }
            else if (endColor != Color.DarkSlateGray)
            {
                // Standard case for teleporting back
                startColor = Color.Lerp(startColor, endColor, colourFade);
                // The fade restarts from the colour shown right now, so there is no jump. When
                // endColor is already DarkSlateGray, as after the exit or skip menu choices, the
                // tint is left unchanged.
                endColor = Color.DarkSlateGray;
                colourFade = 0.0f;
            }

            shuttingDown = true;

            game.audioManager.StopTune();
            game.audioManager.StopOverrideTune();
        }

        public int[,] Map
        {
            get { return map; }
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        public string MapName
        {
            get { return mapName; }
        }

        public int[,] Objects
        {
            get { return objects; }
        }

        public Player Player
        {
            get { return player; }
            set { player = value; }
        }

        public List<Robot> Robots
        {
            get { return robots; }
        }

        public int Zone
        {
            get { return zone; }
        }

        public int Level
        {
            get { return level; }
        }

        public bool ExitOpen
        {
            get { return exitOpen; }
        }

        public int ExitX
        {
            get { return exitX; }
        }

        public int ExitY
        {
            get { return exitY; }
        }

        public int PickupTotal
        {
            get { return pickupTotal; }
        }

        /// <summary>
        /// On zone 4 level 1, a count of zero is the test for the boss having been destroyed, in
        /// Shutdown, Update and UpdateColor.
        /// </summary>
        public int GunsRemaining
        {
            get
            {
                return guns.Count;
            }
        }

        /// <summary>
        /// Sum of the health of every gun still standing; zero when none remain.
        /// </summary>
        public int GunsHealth
        {
            get
            {
                int total = 0;
                foreach (Gun gun in guns)
                    total += gun.Health;
                return total;
            }
        }

        public long TimeRemaining
        {
            get { return timeRemaining; }
        }

        public long CoolantTime
        {
            get { return coolantTime; }
        }

        public bool ControlsLocked
        {
            get { return controlsLocked; }
        }

        /// <summary>
        /// Starts a one-second explosion with death effects. exploScatter keeps whatever value it
        /// already has.
        /// </summary>
        public void LoseLife(GameTime gameTime)
        {
            exploding = true;
            postDeath = true;
            exploTick = 0;
            exploAudioTick = 0;
            exploTime = gameTime.TotalGameTime.Ticks;
            exploTotalTime = DeathTime;
        }

        /// <summary>
        /// Locks the controls except on the boss level and stores the delay UpdateColor waits
        /// before fading out.
        /// </summary>
        public void EndLevel(GameTime gameTime, long shutdownLength)
        {
            if (zone != 4 || level != 1)
                controlsLocked = true;

            this.shutdownLength = shutdownLength;
        }

        /// <summary>
        /// Sets the presence of every signed-in gamer from the mode and level. Only the
        /// ordinary-level case publishes a value, by parsing mapName, so mapName must hold an
        /// integer there or int.Parse throws.
        /// </summary>
        private void UpdatePresence()
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamePaused || gameMap)
                {
                    gamer.Presence.PresenceMode = GamerPresenceMode.Paused;
                }
                else if (zone == 4 && level == 1)
                {
                    gamer.Presence.PresenceMode = GamerPresenceMode.BattlingBoss;
                }
                else if (zone == 4 && level == 99)
                {
                    gamer.Presence.PresenceMode = GamerPresenceMode.InCombat;
                }
                else if (level == 99)
                {
                    gamer.Presence.PresenceMode = GamerPresenceMode.FoundSecret;
                }
                else
                {
                    gamer.Presence.PresenceMode = GamerPresenceMode.Level;
                    gamer.Presence.PresenceValue = int.Parse(mapName);
                }
            }
        }

        /// <summary>
        /// Builds a level from zone data and resets all per-level state. Player must already be
        /// set, because its Reset is called here and its start position is written at the end.
        /// </summary>
        public void SetLevel(int zone, int level)
        {
            this.zone = zone;
            this.level = level;

            // Copy map into our private one
            InfernoMapData mapData = game.zoneData[zone].GetMap(level);

            // The arrays are cloned because play rewrites map and objects in place; the zone data
            // stays as loaded, so a level can be built again from it.
            map = (int[,])mapData.Map.Clone();
            objects = (int[,])mapData.Objects.Clone();
            width = mapData.Width;
            height = mapData.Height;
            mapName = mapData.MapName;

            // Map time is in fiftieths of a second: a Time of 3000 gives 3000 × 10,000,000 / 50 =
            // 600,000,000 ticks, or 60 seconds.
            timeRemaining = mapData.Time * TimeSpan.TicksPerSecond / 50;

            // Create our forcefield data
            forcefields = new List<Forcefield>();

            // Create our gun data
            guns = new List<Gun>();

            // Create our lava data
            lava = new List<Lava>();

            // Create our robot data
            robots = new List<Robot>();

            overlays = new List<Overlay>();
            bullets = new List<Bullet>();

            lavaCount = 0;
            lavaTick = 0;
            lavaTickInitialised = false;

            timeWarning = false;

            exitOpenTime = 0;
            exitOpen = false;
            exitX = -1;
            exitY = -1;

            pickupTotal = 0;

            controlsLocked = false;

            exploding = false;
            exploTick = 0;
            exploAudioTick = 0;
            exploScatter = false;

            coolantTime = 0;

            robotBumpTime = 0;

            // Runs before the scan so the player starts clean; the start position is assigned only
            // after the scan.
            player.Reset();

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Forcefield forcefield = null;
                    Gun gun = null;
                    Robot robot = null;

                    // The boss layout only creates guns with Mega bullets and health. No
                    // forcefields, lava or exit are set up, and these guns never get bit 16.
                    if (zone == 4 && level == 1)
                    {
                        switch (map[x, y])
                        {
                            // Tiles 111 and 114 are named only so that they create nothing.
                            case 111:
                            case 114:
                                break;
                            case 50:
                            case 51:
                            case 52:
                            case 53:
                            case 54:
                            case 55:
                            case 56:
                            case 57:
                                // The gun direction comes from the tile's offset from 50, so tiles
                                // 50 to 57 map to direction values 0 to 7 in GunDirection order.
                                gun = new Gun(game, Gun.GunType.EightWay, (Gun.GunDirection)(map[x, y] - 50),
                                    x, y, Bullet.BulletType.None, Gun.GunHealth.Mega);
                                break;
                            case 107:
                            case 108:
                            case 109:
                                gun = new Gun(game, Gun.GunType.OneWay, Gun.GunDirection.Up, x, y,
                                    Bullet.BulletType.Mega, Gun.GunHealth.Mega);
                                break;
                            case 106:
                            case 110:
                                gun = new Gun(game, Gun.GunType.OneWay, Gun.GunDirection.Left, x, y,
                                    Bullet.BulletType.Mega, Gun.GunHealth.Mega);
                                break;
                            case 112:
                                gun = new Gun(game, Gun.GunType.OneWay, Gun.GunDirection.Right, x, y,
                                    Bullet.BulletType.Mega, Gun.GunHealth.Mega);
                                break;
                            case 113:
                            case 115:
                            case 116:
                                gun = new Gun(game, Gun.GunType.OneWay, Gun.GunDirection.Down, x, y,
                                    Bullet.BulletType.Mega, Gun.GunHealth.Mega);
                                break;
                        }
                    }
                    else
                    {
                        // Ordinary levels: forcefields, guns, the exit and lava are found from the
                        // tile codes.
                        switch (map[x, y])
                        {
                            // Force fields
                            case 35:
                            case 36:
                            case 37:
                                // Three tile codes per colour, 35 to 46; UpdateForcefields
                                // rewrites these cells every frame.
                                forcefield = new Forcefield(KeyCard.Red, x, y);
                                break;
                            case 38:
                            case 39:
                            case 40:
                                forcefield = new Forcefield(KeyCard.Yellow, x, y);
                                break;
                            case 41:
                            case 42:
                            case 43:
                                forcefield = new Forcefield(KeyCard.Green, x, y);
                                break;
                            case 44:
                            case 45:
                            case 46:
                                forcefield = new Forcefield(KeyCard.Blue, x, y);
                                break;

                            // Guns
                            case 50:
                            case 51:
                            case 52:
                            case 53:
                            case 54:
                            case 55:
                            case 56:
                            case 57:
                                gun = new Gun(game, Gun.GunType.EightWay, (Gun.GunDirection)(map[x, y] - 50),
                                    x, y, Bullet.BulletType.Enemy, Gun.GunHealth.Normal);
                                // Sets bit 16 above the tile and subframe bytes. Readers that mask
                                // with 0xff ignore it, UpdateGun keeps it, and DamageTile clears
                                // it once the gun's health drops below 2.
                                map[x, y] |= 0x10000;
                                break;
                            case 58:
                                gun = new Gun(game, Gun.GunType.OneWay, Gun.GunDirection.Up, x, y,
                                    Bullet.BulletType.Enemy, Gun.GunHealth.Normal);
                                map[x, y] |= 0x10000;
                                break;
                            case 59:
                                gun = new Gun(game, Gun.GunType.OneWay, Gun.GunDirection.Right, x, y,
                                    Bullet.BulletType.Enemy, Gun.GunHealth.Normal);
                                map[x, y] |= 0x10000;
                                break;
                            case 60:
                                gun = new Gun(game, Gun.GunType.OneWay, Gun.GunDirection.Down, x, y,
                                    Bullet.BulletType.Enemy, Gun.GunHealth.Normal);
                                map[x, y] |= 0x10000;
                                break;
                            case 61:
                                gun = new Gun(game, Gun.GunType.OneWay, Gun.GunDirection.Left, x, y,
                                    Bullet.BulletType.Enemy, Gun.GunHealth.Normal);
                                map[x, y] |= 0x10000;
                                break;

                            // Exits
                            case 31:
                            case 32:

                                // If several exit tiles exist, only the last one in scan order is
                                // kept, since rows are scanned top to bottom and cells left to
                                // right.
                                exitX = x;
                                exitY = y;

                                // Update map with closed tile
                                map[exitX, exitY] = 31;

                                break;
                            default:
                                // Tiles 1 to 15 are lava. Only the count is kept here; Lava
                                // objects are made later by AddExtinguish.
                                if (map[x, y] > 0 && map[x, y] < 16)
                                {
                                    // Lava
                                    lavaCount++;
                                }
                                break;
                        }
                    }

                    // Check object layer for pickups
                    switch (objects[x, y])
                    {
                        case ObjectPart1:
                        case ObjectPart2:
                        case ObjectPart3:
                        case ObjectPart4:
                        case ObjectPart5:
                        case ObjectPart6:
                        case ObjectPart7:
                        case ObjectPart8:
                        case ObjectPart9:
                        case ObjectPart10:
                        case ObjectPart11:
                        case ObjectExit2:
                        case ObjectExtraLife2:
                            pickupTotal++;
                            break;
                    }

                    // Check object layer for robots
                    switch (objects[x, y])
                    {
                        // Codes 1 to 16 come in groups of four per robot type 1 to 4, in the order
                        // Up, Right, Down, Left. For example, code 7 is the third code of the
                        // second group, giving type 2 facing Down.
                        case 1:
                            robot = new Robot(1, x, y, Direction.Up);
                            break;
                        case 2:
                            robot = new Robot(1, x, y, Direction.Right);
                            break;
                        case 3:
                            robot = new Robot(1, x, y, Direction.Down);
                            break;
                        case 4:
                            robot = new Robot(1, x, y, Direction.Left);
                            break;
                        case 5:
                            robot = new Robot(2, x, y, Direction.Up);
                            break;
                        case 6:
                            robot = new Robot(2, x, y, Direction.Right);
                            break;
                        case 7:
                            robot = new Robot(2, x, y, Direction.Down);
                            break;
                        case 8:
                            robot = new Robot(2, x, y, Direction.Left);
                            break;
                        case 9:
                            robot = new Robot(3, x, y, Direction.Up);
                            break;
                        case 10:
                            robot = new Robot(3, x, y, Direction.Right);
                            break;
                        case 11:
                            robot = new Robot(3, x, y, Direction.Down);
                            break;
                        case 12:
                            robot = new Robot(3, x, y, Direction.Left);
                            break;
                        case 13:
                            robot = new Robot(4, x, y, Direction.Up);
                            break;
                        case 14:
                            robot = new Robot(4, x, y, Direction.Right);
                            break;
                        case 15:
                            robot = new Robot(4, x, y, Direction.Down);
                            break;
                        case 16:
                            robot = new Robot(4, x, y, Direction.Left);
                            break;
                        // Type 5 robots, codes 45 to 48; DamageRobot removes them only when hit by
                        // a player laser bullet.
                        case 45:
                            robot = new Robot(5, x, y, Direction.Up);
                            break;
                        case 46:
                            robot = new Robot(5, x, y, Direction.Right);
                            break;
                        case 47:
                            robot = new Robot(5, x, y, Direction.Down);
                            break;
                        case 48:
                            robot = new Robot(5, x, y, Direction.Left);
                            break;
                    }

                    if (forcefield != null)
                        forcefields.Add(forcefield);

                    if (gun != null)
                        guns.Add(gun);

                    if (robot != null)
                    {
                        // The robot gets the game reference before it joins the list that
                        // UpdateRobots and the collision checks walk.
                        robot.SetGame(game);
                        robots.Add(robot);

                        // Remove robot from object layer
                        objects[x, y] = 0;
                    }
                }
            }

            // The start position is in map cells, and the start direction value is cast straight
            // to Direction.
            player.X = mapData.StartX;
            player.Y = mapData.StartY;
            player.Direction = (Direction)mapData.StartDirection;
        }

        /// <summary>
        /// Rounds the score down to the nearest of 500, 200, 100 or 50, so 350 shows a 200 bonus.
        /// Below 50 no overlay is made. The overlay is placed 8 pixels up and left of the ship's
        /// drawn position.
        /// </summary>
        public void AddBonus(GameTime gameTime, int score)
        {
            if (score >= 500)
                score = 500;
            else if (score >= 200)
                score = 200;
            else if (score >= 100)
                score = 100;
            else if (score >= 50)
                score = 50;
            else
                return;

            Bonus bonus = new Bonus(game, score, gameTime.TotalGameTime.Ticks,
                player.DrawX - 8, player.DrawY - 8);
            overlays.Add(bonus);
        }

        /// <summary>
        /// Tests whether a position is accessible
        /// </summary>
        /// <param name="x">The x co-ordinate of the position</param>
        /// <param name="y">The y co-ordinate of the position</param>
        /// <param name="direction">The direction of motion</param>
        /// <returns>true if the position is accessible, false otherwise</returns>
        public bool GetMapSquareAccess(int x, int y, Direction direction, bool isRobot)
        {
            // Check map boundaries
            if (x < 0 || x >= Width)
                return false;
            // Both bounds checks come before the array read, which would otherwise throw for a
            // cell outside the map.
            if (y < 0 || y >= Height)
                return false;

            // Get map tile
            if (game.tileManager.Characteristics[Map[x, y] & 0xff].HasAccess(direction))
            {
                // Robots moving left or right are also refused when the next cell that way is a
                // door, or when no such cell exists at the edge of the map; that edge test also
                // keeps x + 1 and x - 1 inside the array.
                if (isRobot)
                {
                    // Check robot doesn't overlap doors
                    if (direction == Direction.Right)
                    {
                        if (x == Width - 1)
                            return false;
                        // Masked with 0xff like the tile test above, so subframe and gun bits
                        // never affect the characteristics lookup.
                        if (game.tileManager.Characteristics[Map[x + 1, y] & 0xff].Door == true)
                            return false;
                    }
                    if (direction == Direction.Left)
                    {
                        if (x == 0)
                            return false;
                        if (game.tileManager.Characteristics[Map[x - 1, y] & 0xff].Door == true)
                            return false;
                    }
                }

                // Access is allowed
                return true;
            }

            // Access is denied
            return false;
        }

        /// <summary>
        /// The explosion is stamped with the current total time; UpdateOverlays removes it once it
        /// reports Expired.
        /// </summary>
        public void AddExplosion(GameTime gameTime, int type, int drawX, int drawY)
        {
            Explosion explosion = new Explosion(game, type, gameTime.TotalGameTime.Ticks, drawX, drawY);
            overlays.Add(explosion);
        }

        /// <summary>
        /// The new bullet is updated by UpdateBullets and dropped when its Lifetime reaches zero or
        /// below.
        /// </summary>
        public void AddBullet(Bullet.BulletType type, int drawX, int drawY, Direction direction)
        {
            Bullet bullet = new Bullet(game, type, drawX, drawY, direction);
            bullets.Add(bullet);
        }

        /// <summary>
        /// Plays the bump sound only when the counter is zero, then blocks further sounds for
        /// RobotBumpFrames robot updates, however many robots bump meanwhile.
        /// </summary>
        public void RobotBump(GameTime gameTime, Robot robot)
        {
            if (robotBumpTime == 0)
            {
                game.audioManager.PlaySound(AudioManager.Sound.RobotBump);
                robotBumpTime = RobotBumpFrames;
            }
        }

        /// <summary>
        /// Updates the level forcefields
        /// </summary>
        private void UpdateForcefields(GameTime gameTime)
        {
            // Every forcefield cell is rewritten each frame. If the player holds the matching key,
            // the cell shows ForceFieldNone. Otherwise Next(0, 3) picks 0, 1 or 2, added to the
            // colour's first frame, so locked beams flicker among three frames.
            foreach (Forcefield forcefield in forcefields)
            {
                int frame;
                TileManager.MapItem tile;
                if (player.HasKeyCards[(int)forcefield.Type])
                {
                    frame = 0;
                    tile = TileManager.MapItem.ForceFieldNone;
                }
                else
                {
                    frame = game.random.Next(0, 3);
                    switch (forcefield.Type)
                    {
                        case KeyCard.Red:
                            tile = TileManager.MapItem.ForceFieldRed1;
                            break;
                        case KeyCard.Yellow:
                            tile = TileManager.MapItem.ForceFieldYellow1;
                            break;
                        case KeyCard.Green:
                            tile = TileManager.MapItem.ForceFieldGreen1;
                            break;
                        case KeyCard.Blue:
                            tile = TileManager.MapItem.ForceFieldBlue1;
                            break;
                        default:
                            // Only the four key colours are handled; any other forcefield type
                            // throws.
                            throw new Exception("Unrecognised forcefield type");
                    }
                }
                map[forcefield.X, forcefield.Y] = (int)tile + frame;
            }
        }

        /// <summary>
        /// Applies one hit to the cell at mapX, mapY. Every gun on that cell loses one health. A
        /// gun that survives keeps its tile; when no gun is there, or the gun is destroyed, the
        /// tile becomes the DeadTile from its characteristics.
        /// </summary>
        public void DamageTile(int mapX, int mapY)
        {
            bool updateCollision = true;
            // Walks backwards so that RemoveAt does not skip the gun after a removed one.
            for (int i = guns.Count - 1; i >= 0; i--)
            {
                if (guns[i].X == mapX && guns[i].Y == mapY)
                {
                    guns[i].Health -= 1;
                    // On the boss level, each hit on a gun also calls MegaDamaged on the player.
                    if (zone == 4 && level == 1)
                        player.MegaDamaged();

                    if (guns[i].Health > 0)
                    {
                        updateCollision = false;

                        if (guns[i].Health < 2)
                            // Reset fire tile
                            map[guns[i].X, guns[i].Y] &= ~0x10000;
                    }
                    else
                    {
                        guns.RemoveAt(i);
                    }
                }
            }

            // Non-gun tiles and tiles of destroyed guns go to their dead form; this is also how a
            // destroyed gun stops being treated as a gun tile.
            if (updateCollision)
                map[mapX, mapY] = game.tileManager.Characteristics[map[mapX, mapY]].DeadTile;
        }

        /// <summary>
        /// Replaces the low 16 bits, tile and subframe, with the given item, keeping bit 16 and
        /// anything above it.
        /// </summary>
        public void UpdateGun(int x, int y, TileManager.MapItem mapItem)
        {
            map[x, y] &= ~0xffff;
            map[x, y] |= (int)mapItem;
        }

        /// <summary>
        /// Any bullet destroys robots of types other than 5; type 5 falls only to PlayerLaser
        /// bullets. The player is told of each robot removed.
        /// </summary>
        public void DamageRobot(Robot robot, Bullet bullet)
        {
            if (robot.Type != 5 || bullet.Type == Bullet.BulletType.PlayerLaser)
            {
                robots.Remove(robot);
                player.RobotDestroyed();
            }
        }

        /// <summary>
        /// Starts a two-second scattered explosion with death effects. A running kill explosion is
        /// not restarted, because its length equals KillTime; shorter bump or death explosions are
        /// replaced.
        /// </summary>
        public void KillPlayer(GameTime gameTime)
        {
            if (exploding == false || exploTotalTime < KillTime)
            {
                exploTick = 0;
                exploAudioTick = 0;

                exploding = true;
                exploTime = gameTime.TotalGameTime.Ticks;
                exploTotalTime = KillTime;
                exploScatter = true;
                postDeath = true;
            }
        }

        /// <summary>
        /// Does nothing while the shield has time left. Otherwise it flashes the screen, starts a
        /// short bump explosion unless one is already running, and marks the ship as damaged for
        /// the next draw.
        /// </summary>
        public void DamagePlayer(GameTime gameTime)
        {
            if (player.ShieldTime <= 0)
            {
                game.whiten.StartFlash();

                if (exploding == false)
                {
                    exploTick = 0;
                    exploAudioTick = 0;

                    exploding = true;
                    exploTime = gameTime.TotalGameTime.Ticks;
                    exploTotalTime = BumpTime;
                    exploScatter = false;
                }
                damaged = true;
            }
        }

        /// <summary>
        /// Each gun updates against the player, in list order.
        /// </summary>
        private void UpdateGuns(GameTime gameTime)
        {
            foreach (Gun gun in guns)
            {
                gun.Update(gameTime, player);
            }
        }

        /// <summary>
        /// A tile is visible if any of its 64-pixel square falls inside the game viewport. With
        /// mapLeft at -100, tile x = 0 starts at -100, which is at or below -64, so it is off
        /// screen.
        /// </summary>
        public bool IsOnScreen(int x, int y)
        {
            if (mapTop + y * 64 <= -64 || mapTop + y * 64 >= game.gameViewport.Height ||
                mapLeft + x * 64 <= -64 || mapLeft + x * 64 >= game.gameViewport.Width)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts putting out the lava at x, y unless a Lava entry for that cell already exists.
        /// Throws if the cell is not a lava tile.
        /// </summary>
        public void AddExtinguish(int x, int y)
        {
            bool exist = false;
            foreach (Lava item in lava)
            {
                if (item.X == x && item.Y == y)
                    exist = true;
            }

            if (exist == false)
            {
                if ((map[x, y] & 0xff) > 0 && (map[x, y] & 0xff) < 16)
                {
                    // Extinguish lava
                    int sub = (map[x, y] & 0xff00) >> 8;
                    // The subframe sits in bits 8 to 15, and only values below 4 start an
                    // extinguish. For example, 0x0205 is lava tile 5 with subframe 2, so a Lava
                    // entry is created.
                    if (sub < 4)
                    {
                        // The extinguisher level is taken from the player, and the last argument
                        // is 2 in zones 2 and 3 and 1 elsewhere.
                        Lava newLava = new Lava(x, y, player.Extinguisher, sub, (zone == 2 || zone == 3) ? 2 : 1);
                        lava.Add(newLava);
                    }
                }
                else
                {
                    throw new Exception("Tried to extinguish non-Lava tile! " + map[x, y]);
                }
            }
        }

        /// <summary>
        /// Backwards so expired overlays can be removed while walking the list.
        /// </summary>
        private void UpdateOverlays(GameTime gameTime)
        {
            for (int i = overlays.Count - 1; i >= 0; i--)
            {
                overlays[i].Update(gameTime);
                if (overlays[i].Expired)
                    overlays.RemoveAt(i);
            }
        }

        /// <summary>
        /// Advances every Lava entry by one step each time the 250 ms countdown passes below zero.
        /// Entries that have stopped are removed, and only completed ones lower lavaCount.
        /// </summary>
        private void UpdateLava(GameTime gameTime)
        {
            bool tick = false;
            if (lavaTickInitialised == false)
            {
                lavaTickInitialised = true;
                lavaTick = LavaTickTime;
            }
            if (lavaTickInitialised)
            {
                // Adding the period back instead of resetting keeps the remainder, so the average
                // step rate stays at 250 ms even with uneven frame times.
                lavaTick -= gameTime.ElapsedGameTime.Ticks;
                if (lavaTick < 0)
                {
                    tick = true;
                    lavaTick += LavaTickTime;
                }
            }

            if (tick == false)
                return;

            // Backwards so stopped entries can be removed in the same pass.
            for (int i = lava.Count - 1; i >= 0; i--)
            {
                int startframe = lava[i].UpdateSubtile();

                int tile = (map[lava[i].X, lava[i].Y] & 0xff);

                if (tile > 0 && tile < 16)
                {
                    // Writes the returned frame into the second byte and keeps the tile index in
                    // the low byte; anything above is cleared.
                    map[lava[i].X, lava[i].Y] = (startframe << 8) | tile;
                }
                else
                {
                    throw new Exception("Not a lava tile!");
                }

                // A completed entry counts as one lava tile put out, which moves UpdateExit closer
                // to opening.
                if (lava[i].Stopped)
                {
                    if (lava[i].Complete)
                    {
                        lavaCount--;
                        player.LavaExtinguished();
                        Console.WriteLine("Lava count: " + lavaCount);
                    }
                    lava.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Opens the exit once all lava is put out, then flashes its tile.
        /// </summary>
        private void UpdateExit(GameTime gameTime)
        {
            // Check for existing exit
            if (exitX == -1 && exitY == -1)
                return;

            // Check lava status
            if (lavaCount == 0)
            {
                // On the frame the exit opens, only the sound and start time are set; the flashing
                // begins on the next update.
                if (exitOpen == false)
                {
                    // Initiate exit
                    game.audioManager.PlaySound(AudioManager.Sound.ExitActivated);
                    exitOpenTime = gameTime.TotalGameTime.Ticks;
                    exitOpen = true;
                }
                else
                {
                    // Each 125 ms phase alternates the tile. For example, 300 ms after opening,
                    // 300 / 125 = 2 and 2 % 2 = 0, so tile 31 shows; at 400 ms the phase is 3,
                    // which shows 32.
                    int flash = (int)((gameTime.TotalGameTime.Ticks - exitOpenTime) / ExitFlashTime) % 2;
                    switch (flash)
                    {
                        case 0:
                            map[exitX, exitY] = 31;
                            break;
                        case 1:
                            map[exitX, exitY] = 32;
                            break;
                    }
                }
            }
            else if (lavaCount < 0)
            {
                throw new Exception("Lava count out of sync!");
            }
        }

        /// <summary>
        /// Counts down the bump-sound block, then updates every robot before any robot moves.
        /// </summary>
        private void UpdateRobots(GameTime gameTime)
        {
            if (robotBumpTime > 0)
                robotBumpTime--;

            foreach (Robot robot in robots)
            {
                robot.Update(gameTime);
            }

            foreach (Robot robot in robots)
            {
                robot.Move();
            }
        }

        /// <summary>
        /// Returns the first robot in list order whose box meets bbox, or null.
        /// </summary>
        public Robot TestRobotsCollision(BoundingBox bbox)
        {
            foreach (Robot robot in robots)
            {
                if (bbox.Intersects(robot.BBox))
                    return robot;
            }
            return null;
        }

        /// <summary>
        /// Returns the player when the boxes meet, otherwise null.
        /// </summary>
        public Player TestPlayerCollision(BoundingBox bbox)
        {
            if (bbox.Intersects(player.BBox))
                return player;
            return null;
        }

        /// <summary>
        /// Backwards so that bullets whose Lifetime has run out can be removed.
        /// </summary>
        private void UpdateBullets(GameTime gameTime)
        {
            for (int i = bullets.Count - 1; i >= 0; i--)
            {
                bullets[i].Update(gameTime);
                if (bullets[i].Lifetime <= 0)
                    bullets.RemoveAt(i);
            }
        }

        /// <summary>
        /// Runs every frame. It times the shutdown delay and raises colourFade toward 1, which
        /// Update waits for before completing the shutdown.
        /// </summary>
        private void UpdateColor(GameTime gameTime)
        {
            // The whitening keeps fading down, except on the boss level once every gun is gone,
            // where the whitening must build up instead.
            if (zone != 4 || level != 1 || guns.Count != 0)
                game.whiten.UpdateDown(gameTime);

            if (shuttingDown)
            {
                // After the start time is recorded, nothing fades until shutdownLength has passed,
                // and on the boss level until at least FinalBossTime has passed as well.
                if (shutdownTimeSet)
                {
                    if (zone == 4 && level == 1)
                    {
                        if ((shutdownStart + FinalBossTime) >= gameTime.TotalGameTime.Ticks)
                            return;
                    }
                    if ((shutdownStart + shutdownLength) >= gameTime.TotalGameTime.Ticks)
                        return;
                }
                else
                {
                    // The first call after Shutdown only records the start time.
                    shutdownTimeSet = true;
                    shutdownStart = gameTime.TotalGameTime.Ticks;

                    return;
                }
            }

            // Shutdown fades take 25 calls to go from 0 to 1; ordinary tint changes take 50.
            if (colourFade < 1.0f)
            {
                if (shuttingDown)
                    colourFade += 0.04f;
                else
                    colourFade += 0.02f;
            }

            // After the boss is destroyed, while the player still has lives, the whitening builds
            // up; Update waits for it to finish before completing the shutdown.
            if (shuttingDown && zone == 4 && level == 1 && GunsRemaining == 0 && player.Lives > 0)
            {
                game.whiten.Update(gameTime);
            }
        }

        /// <summary>
        /// Alternates between 0 and 1 by total time, so the frame stays steady across pauses in
        /// drawing.
        /// </summary>
        private void UpdateFoam(GameTime gameTime)
        {
            foamFrame = (int)(gameTime.TotalGameTime.Ticks / FoamTickTime) % 2;
        }

        /// <summary>
        /// Replaces the stored coolant time with the new amount and adds that amount to the
        /// radiation time.
        /// </summary>
        public void AddCoolantTime(long time)
        {
            coolantTime = time;
            timeRemaining += coolantTime;
        }

        /// <summary>
        /// Moves the pause-menu cursor with key repeat. A new direction moves at once; a held
        /// direction waits KeyFirstFrequency, then moves every KeyRepeatFrequency.
        /// </summary>
        private void Move(GameTime gameTime, Direction direction)
        {
            if (keyHeld == direction)
            {
                if (keyRepeating)
                {
                    if (downTicks + KeyRepeatFrequency >= gameTime.TotalGameTime.Ticks)
                        return;
                }
                else
                {
                    if (downTicks + KeyFirstFrequency >= gameTime.TotalGameTime.Ticks)
                        return;
                    keyRepeating = true;
                }
            }
            keyHeld = direction;
            downTicks = gameTime.TotalGameTime.Ticks;

            // Outside cheat mode the cursor only runs over ReturnToGame and ExitToMainMenu.
            MenuPosition maxMenu;
            if (game.CheatMode)
            {
                maxMenu = MenuPosition.BlueKey;
            }
            else
            {
                maxMenu = MenuPosition.ExitToMainMenu;
            }

            switch (direction)
            {
                case Direction.Up:
                    // Moving up from ReturnToGame (0) gives -1, which wraps to maxMenu; moving
                    // down past maxMenu wraps to 0.
                    menuPosition--;
                    if (menuPosition < 0) menuPosition = maxMenu;
                    break;

                case Direction.Down:
                    menuPosition++;
                    if (menuPosition > maxMenu) menuPosition = MenuPosition.ReturnToGame;
                    break;
            }
        }

        /// <summary>
        /// Up comes from the tilde key, the up arrow or the left stick.
        /// </summary>
        private void CheckUp(GameTime gameTime)
        {
            if (game.inputManager.IsKeyDown(Keys.OemTilde) ||
                game.inputManager.IsKeyDown(Keys.Up) ||
                game.inputManager.IsButtonDown(Buttons.LeftThumbstickUp))
            {
                Move(gameTime, Direction.Up);
            }

            // Once all three inputs are released, the repeat state clears, so the next press moves
            // at once.
            if (game.inputManager.IsKeyUp(Keys.OemTilde) &&
                game.inputManager.IsKeyUp(Keys.Up) &&
                game.inputManager.IsButtonUp(Buttons.LeftThumbstickUp) &&
                keyHeld == Direction.Up)
            {
                keyHeld = Direction.None;
                keyRepeating = false;
            }
        }

        /// <summary>
        /// Same as CheckUp, for the question-mark key, the down arrow and the left stick pushed
        /// down.
        /// </summary>
        private void CheckDown(GameTime gameTime)
        {
            if (game.inputManager.IsKeyDown(Keys.OemQuestion) ||
                game.inputManager.IsKeyDown(Keys.Down) ||
                game.inputManager.IsButtonDown(Buttons.LeftThumbstickDown))
            {
                Move(gameTime, Direction.Down);
            }

            if (game.inputManager.IsKeyUp(Keys.OemQuestion) &&
                game.inputManager.IsKeyUp(Keys.Down) &&
                game.inputManager.IsButtonUp(Buttons.LeftThumbstickDown) &&
                keyHeld == Direction.Down)
            {
                keyHeld = Direction.None;
                keyRepeating = false;
            }
        }

        /// <summary>
        /// Saves the tint before the pause menu or mini-map changes it.
        /// </summary>
        private void SaveColours()
        {
            oldColourFade = colourFade;
            oldStartColor = startColor;
            oldEndColor = endColor;
        }

        /// <summary>
        /// Puts back the tint saved by SaveColours.
        /// </summary>
        private void RestoreColours()
        {
            colourFade = oldColourFade;
            startColor = oldStartColor;
            endColor = oldEndColor;
        }

        /// <summary>
        /// Handles the shutdown, pause or mini-map mode, or normal play. If neither the pause menu
        /// nor the mini-map is showing, it then advances the world, and it always advances the
        /// tint.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // The shutdown completes on the boss level after the boss is destroyed once the
            // whitening ends, and otherwise once the fade reaches 1. Vibration is stopped first
            // when enabled.
            if (shuttingDown)
            {
                if (zone == 4 && level == 1 && GunsRemaining == 0)
                {
                    // Wait for our white screen to end before shutting down
                    if (game.whiten.IsComplete)
                    {
                        if (game.Vibrate)
                            GamePad.SetVibration(game.PlayerIndex, 0, 0);
                        game.gameState.ShutdownComplete();
                    }
                }
                else if (colourFade >= 1.0f)
                {
                    if (game.Vibrate)
                        GamePad.SetVibration(game.PlayerIndex, 0, 0);
                    game.gameState.ShutdownComplete();
                }
            }
            else if (gamePaused)
            {
                // Vibration is cleared on every paused frame, whatever the vibrate setting.
                GamePad.SetVibration(game.PlayerIndex, 0, 0);

                if (game.inputManager.IsButtonPressed(Buttons.A) ||
                    game.inputManager.IsKeyPressed(Keys.Enter))
                {
                    switch (menuPosition)
                    {
                        // Each way back to play restores the tint and sets FiredBulletFirstRun on
                        // the player, as the mini-map return does.
                        case MenuPosition.ReturnToGame:
                            RestoreColours();
                            gamePaused = false;
                            player.FiredBulletFirstRun = true;
                            break;
                        // Returns at once, so nothing else updates this frame. The level end
                        // screen is given -1, -1 before switching to the main menu.
                        case MenuPosition.ExitToMainMenu:
                            colourFade = 1.0f;
                            endColor = Color.DarkSlateGray;
                            gamePaused = false;
                            player.FiredBulletFirstRun = true;

                            game.levelEnd.SetLevel(-1, -1);
                            game.gameState.SetState(GameState.State.Main);
                            return;
                        // Leaves the screen grey and ends the level through the player.
                        case MenuPosition.SkipThisArea:
                            colourFade = 1.0f;
                            endColor = Color.DarkSlateGray;
                            gamePaused = false;
                            player.FiredBulletFirstRun = true;

                            // Emptying the gun list makes GunsRemaining zero, so Shutdown and
                            // Update then follow the boss-destroyed path.
                            if (zone == 4 && level == 1)
                                guns.Clear();

                            player.EndLevel(gameTime);
                            break;
                        // Lives stop increasing at 5.
                        case MenuPosition.ExtraLayerOfArmour:
                            if (player.Lives < 5)
                                player.Lives++;
                            break;
                        case MenuPosition.ExtraShots:
                            player.Ammo += 50;
                            break;
                        case MenuPosition.PlasmaLaser:
                            player.Plasma = 3;
                            break;
                        case MenuPosition.ResetTime:
                            // Recalculated from the zone data with the same formula as SetLevel.
                            timeRemaining = game.zoneData[zone].GetMap(level).Time * TimeSpan.TicksPerSecond / 50;
                            break;
                        case MenuPosition.TurboThruster:
                            player.Speedup = true;
                            break;
                        case MenuPosition.PlasmaExtinguisher:
                            player.Extinguisher = 2;
                            break;
                        case MenuPosition.ElectronShield:
                            player.ShieldTime = Player.ShieldPickupTime;
                            break;
                        // Each key choice flips the key, which UpdateForcefields shows on the next
                        // frame.
                        case MenuPosition.RedKey:
                            player.HasKeyCards[(int)KeyCard.Red] = !player.HasKeyCards[(int)KeyCard.Red];
                            break;
                        case MenuPosition.YellowKey:
                            player.HasKeyCards[(int)KeyCard.Yellow] = !player.HasKeyCards[(int)KeyCard.Yellow];
                            break;
                        case MenuPosition.GreenKey:
                            player.HasKeyCards[(int)KeyCard.Green] = !player.HasKeyCards[(int)KeyCard.Green];
                            break;
                        case MenuPosition.BlueKey:
                            player.HasKeyCards[(int)KeyCard.Blue] = !player.HasKeyCards[(int)KeyCard.Blue];
                            break;
                    }
                }
                CheckUp(gameTime);
                CheckDown(gameTime);

                // Runs only after a choice left the pause menu; the exit choice has already
                // returned above.
                if (!gamePaused && !shuttingDown)
                {
                    game.audioManager.ResumeTune();
                    UpdatePresence();
                }
            }
            else if (gameMap)
            {
                GamePad.SetVibration(game.PlayerIndex, 0, 0);

                // The exit inputs include Back and F2, the same inputs that open the map.
                if (game.inputManager.IsButtonPressed(Buttons.A) ||
                    game.inputManager.IsButtonPressed(Buttons.Back) ||
                    game.inputManager.IsKeyPressed(Keys.Enter) ||
                    game.inputManager.IsKeyPressed(Keys.F2))
                {
                    if (!shuttingDown)
                    {
                        RestoreColours();
                        gameMap = false;
                        player.FiredBulletFirstRun = true;

                        game.audioManager.ResumeTune();
                        UpdatePresence();
                    }
                }

                // Scrolling right moves the map left by 4 pixels, and so on; DrawMap clamps the
                // result.
                if (game.inputManager.CheckRight(gameTime) ||
                    game.inputManager.CheckRightStickRight(gameTime))
                    miniMapLeft -= 4;
                if (game.inputManager.CheckLeft(gameTime) ||
                    game.inputManager.CheckRightStickLeft(gameTime))
                    miniMapLeft += 4;
                if (game.inputManager.CheckUp(gameTime) ||
                    game.inputManager.CheckRightStickUp(gameTime))
                    miniMapTop += 4;
                if (game.inputManager.CheckDown(gameTime) ||
                    game.inputManager.CheckRightStickDown(gameTime))
                    miniMapTop -= 4;
            }
            else
            {
                // Decrease coolant time
                if (coolantTime > 0)
                {
                    coolantTime -= gameTime.ElapsedGameTime.Ticks;
                    if (coolantTime < 0)
                        coolantTime = 0;
                }

                // Decrease radiation timer
                timeRemaining -= gameTime.ElapsedGameTime.Ticks;
                // The warning tune starts when time falls under 16 seconds and stops again if
                // coolant or a reset lifts it back up.
                if (timeRemaining < TimeRunningLow && timeWarning == false)
                {
                    game.audioManager.PlayOverrideTune(AudioManager.Tune.TimeWarning);
                    timeWarning = true;
                }
                if (timeRemaining >= TimeRunningLow && timeWarning == true)
                {
                    game.audioManager.StopOverrideTune();
                    timeWarning = false;
                }
                // At zero or below, controls lock and the message is set again each frame.
                if (timeRemaining <= 0)
                {
                    controlsLocked = true;
                    if (level == 99)
                        game.panel.Message = "OUT OF TIME - YOU NEED TO BE FASTER!";
                    else
                        game.panel.Message = "OUT OF TIME - RADIATION EXPOSURE KILLS!";
                }

                // Check for energy alert
                if (!shuttingDown)
                {
                    // Below 16 energy, the tint moves from white to orange, then swings between
                    // orange and orange-red, each swing starting once the previous fade completes.
                    if (player.Energy < 16)
                    {
                        if (endColor == Color.White)
                            endColor = Color.Orange;

                        if (endColor == Color.Orange && colourFade >= 1.0f)
                        {
                            startColor = endColor;
                            endColor = Color.OrangeRed;
                            colourFade = 0.0f;
                        }

                        if (endColor == Color.OrangeRed && colourFade >= 1.0f)
                        {
                            startColor = endColor;
                            endColor = Color.Orange;
                            colourFade = 0.0f;
                        }
                    }
                    else
                    {
                        // When energy recovers, and lives remain, the tint fades back to white
                        // from the colour shown right now.
                        if (player.Lives != 0 && endColor != Color.White)
                        {
                            startColor = Color.Lerp(startColor, endColor, colourFade);
                            endColor = Color.White;
                            colourFade = 0.0f;
                        }

                        // Once the fade to white completes, startColor is also set to white, so
                        // later fades start from plain white.
                        if (colourFade >= 1.0f && endColor == Color.White)
                            startColor = Color.White;
                    }
                }

                // Check for pause
                if (game.inputManager.IsButtonPressed(Buttons.Start) ||
                    game.inputManager.IsKeyPressed(Keys.F1) ||
                    (game.Components.Count > 0 && Guide.IsVisible) ||
                    !game.inputManager.IsConnected)
                {
                    // Opened by Start, F1, the visible system guide (when components exist) or a
                    // lost input connection. The tint is saved, then set fully grey, and the
                    // cursor returns to the first entry.
                    SaveColours();
                    endColor = Color.DarkSlateGray;
                    colourFade = 1.0f;
                    menuPosition = MenuPosition.ReturnToGame;
                    gamePaused = true;
                    game.audioManager.PauseTune();
                    UpdatePresence();
                }
                // The mini-map shows at full white tint. Its start offsets place the player's
                // 16-pixel cell near the middle of the area above the panel.
                if (game.inputManager.IsButtonPressed(Buttons.Back) ||
                    game.inputManager.IsKeyPressed(Keys.F2))
                {
                    SaveColours();
                    endColor = Color.White;
                    colourFade = 1.0f;
                    gameMap = true;
                    int width = game.graphics.GraphicsDevice.Viewport.Width - 64;
                    int height = game.graphics.GraphicsDevice.Viewport.Height - game.panel.Height - 64;
                    // For example, a 640-pixel wide viewport gives an area 576 wide, so with the
                    // player at x = 10, miniMapLeft = 288 - 160 - 8 = 120.
                    miniMapLeft = width / 2 - player.X * 16 - 8;
                    miniMapTop = height / 2 - player.Y * 16 - 8;
                    game.audioManager.PauseTune();
                    UpdatePresence();
                }
            }

            // The world only advances in normal play, including during a shutdown.
            if (!gamePaused && !gameMap)
            {
                if (exploding)
                {
                    exploTick++;
                    exploAudioTick++;
                    // A blast is added every fourth update. Scattered blasts land up to 32 pixels
                    // either side of the ship, otherwise on it.
                    if (exploTick == 4)
                    {
                        if (exploScatter)
                        {
                            // Scattered explosion across map
                            AddExplosion(gameTime, 3, player.DrawX + game.random.Next(-32, 32) - 8,
                                player.DrawY + game.random.Next(-32, 32) - 8);
                        }
                        else
                        {
                            // Explosion on player
                            AddExplosion(gameTime, 3, player.DrawX - 8, player.DrawY - 8);
                        }
                        if (postDeath == true)
                        {
                            // exploAudioTick is only checked when a blast is added, at counts 4
                            // and 8, so the explosion sound plays on every second blast: every 8
                            // updates.
                            if (exploAudioTick == 8)
                            {
                                game.audioManager.PlaySound(AudioManager.Sound.Explo);
                                exploAudioTick = 0;
                            }

                            // The death whitening starts only if lives and radiation time remain.
                            if (player.Lives > 0 && timeRemaining > 0)
                                game.whiten.StartDeath();
                        }

                        exploTick = 0;
                    }
                    // The explosion ends once its full length has passed since exploTime, clearing
                    // its scatter and death flags.
                    if (exploTime + exploTotalTime <= gameTime.TotalGameTime.Ticks)
                    {
                        exploding = false;
                        exploScatter = false;
                        postDeath = false;
                    }
                }

                // The panel, overlays, bullets and foam keep running during a shutdown.
                game.panel.Update(gameTime);
                UpdateOverlays(gameTime);
                UpdateBullets(gameTime);

                UpdateFoam(gameTime);

                // The level itself stops during a shutdown, unless the player has no lives left.
                if (!shuttingDown || player.Lives == 0)
                {
                    Robot bumpRobot = null;
                    UpdateForcefields(gameTime);
                    UpdateGuns(gameTime);
                    UpdateLava(gameTime);
                    UpdateExit(gameTime);

                    // Check for robot/robot collision
                    foreach (Robot thisRobot in robots)
                    {
                        foreach (Robot otherRobot in robots)
                        {
                            if (thisRobot != otherRobot)
                            {
                                // Each pair is visited in both orders, so both robots of a
                                // colliding pair get a Bump with the other, judged on their next
                                // positions.
                                if (thisRobot.NextBBox.Intersects(otherRobot.NextBBox))
                                {
                                    thisRobot.Bump(gameTime, otherRobot, null);
                                }
                            }
                        }

                        // Check for player/robot collision
                        if (player.Lives > 0)
                        {
                            // If several robots touch the player, only the last one in the list is
                            // passed to player.Bump, once.
                            if (thisRobot.NextBBox.Intersects(player.NextBBox))
                            {
                                thisRobot.Bump(gameTime, null, player);
                                bumpRobot = thisRobot;
                            }
                        }
                    }
                    if (bumpRobot != null)
                        player.Bump(gameTime, bumpRobot);

                    // Robots move only after every bump has been applied.
                    UpdateRobots(gameTime);
                }
                // The player updates last, in every unpaused, non-map frame, even during a
                // shutdown.
                player.Update(gameTime);
            }

            UpdateColor(gameTime);
        }

        /// <summary>
        /// Foam is drawn only when the player's speed is above 2, placed behind the ship according
        /// to its direction.
        /// </summary>
        private void DrawFoam(GameTime gameTime)
        {
            if (player.Speed > 2)
            {
                SpriteBatch spriteBatch = game.spriteBatch;
                Texture2D texture;
                Rectangle origin;
                texture = game.tileManager.GetFoamTexture(player.Direction, player.Extinguisher, foamFrame, out origin);
                int foamX;
                int foamY;
                // The offsets put the foam on the far side from the way the ship faces. Facing
                // left, it sits 32 pixels to the right of the ship. Any direction other than the
                // four throws.
                switch (player.Direction)
                {
                    case Direction.Left:
                        foamX = player.DrawX + 32;
                        foamY = player.DrawY - 8;
                        break;
                    case Direction.Right:
                        foamX = player.DrawX - 48;
                        foamY = player.DrawY - 8;
                        break;
                    case Direction.Up:
                        foamX = player.DrawX - 8;
                        foamY = player.DrawY + 32;
                        break;
                    case Direction.Down:
                        foamX = player.DrawX - 8;
                        foamY = player.DrawY - 48;
                        break;
                    default:
                        throw new Exception("Unknown direction!");
                }
                spriteBatch.Draw(texture, new Vector2(mapLeft + foamX, mapTop + foamY), origin,
                    Color.Lerp(startColor, endColor, colourFade));
            }
        }

        /// <summary>
        /// Robots are drawn at their pixel positions shifted by the map offset, tinted like the
        /// map.
        /// </summary>
        private void DrawRobots(GameTime gameTime)
        {
            SpriteBatch spriteBatch = game.spriteBatch;
            Rectangle origin;
            Texture2D texture;
            foreach (Robot robot in robots)
            {
                texture = game.tileManager.GetRobotTexture(robot, out origin);
                spriteBatch.Draw(texture, new Vector2(mapLeft + robot.DrawX, mapTop + robot.DrawY), origin,
                    Color.Lerp(startColor, endColor, colourFade));
            }
        }

        /// <summary>
        /// Each overlay supplies its own texture and source rectangle.
        /// </summary>
        private void DrawOverlays(GameTime gameTime)
        {
            SpriteBatch spriteBatch = game.spriteBatch;
            Rectangle origin;
            Texture2D texture;
            foreach (Overlay overlay in overlays)
            {
                texture = overlay.GetTexture(out origin);
                spriteBatch.Draw(texture, new Vector2(mapLeft + overlay.DrawX, mapTop + overlay.DrawY), origin,
                    Color.Lerp(startColor, endColor, colourFade));
            }
        }

        /// <summary>
        /// Bullets that have no velocity are not drawn.
        /// </summary>
        private void DrawBullets(GameTime gameTime)
        {
            SpriteBatch spriteBatch = game.spriteBatch;
            Rectangle origin;
            Texture2D texture;
            foreach (Bullet bullet in bullets)
            {
                if (bullet.VelocityX != 0 || bullet.VelocityY != 0)
                {
                    texture = game.tileManager.GetBulletTexture(bullet, out origin);
                    spriteBatch.Draw(texture, new Vector2(mapLeft + bullet.DrawX, mapTop + bullet.DrawY), origin,
                        Color.Lerp(startColor, endColor, colourFade));
                }
            }
        }

        /// <summary>
        /// Draws the visible tiles and objects, the ship, foam, robots, overlays and bullets, in
        /// that order, so later items cover earlier ones.
        /// </summary>
        public void DrawGame(GameTime gameTime)
        {
            SpriteBatch spriteBatch = game.spriteBatch;
            Rectangle origin;
            Texture2D texture;

            // Draw the map
            {
                for (int y = 0; y < height; y++)
                {
                    // Rows and cells fully outside the default viewport are skipped.
                    if (mapTop + y * 64 > -64 && mapTop + y * 64 < game.defaultViewport.Height)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            if (mapLeft + x * 64 > -64 && mapLeft + x * 64 < game.defaultViewport.Width)
                            {
                                texture = game.tileManager.GetMapTexture(zone, level, map[x, y], out origin);
                                spriteBatch.Draw(texture, new Vector2(mapLeft + x * 64, mapTop + y * 64), origin,
                                    Color.Lerp(startColor, endColor, colourFade));

                                // A cell with no object gets a null texture and draws nothing.
                                texture = game.tileManager.GetObjectTexture(objects[x, y], out origin);
                                if (texture != null)
                                {
                                    // Centralise smaller objects
                                    spriteBatch.Draw(texture, new Vector2(mapLeft + x * 64 + 16, mapTop + y * 64 + 16), origin,
                                        Color.Lerp(startColor, endColor, colourFade));
                                }
                            }
                        }
                    }
                }
            }

            // Draw the ship
            if (player.Lives > 0)
            {
                // The ship is hidden once no lives remain.
                texture = game.tileManager.GetShipTexture(player.Direction, damaged, player.ShieldTime, out origin);
                spriteBatch.Draw(texture, new Vector2(mapLeft + player.DrawX, mapTop + player.DrawY), origin,
                         Color.Lerp(startColor, endColor, colourFade));
            }
            if (damaged)
                damaged = false;

            // Draw the foam
            DrawFoam(gameTime);

            // Draw the robots
            DrawRobots(gameTime);

            // Draw the overlays
            DrawOverlays(gameTime);

            // Draw the bullets
            DrawBullets(gameTime);
        }

        /// <summary>
        /// Draws the mini-map at 16 pixels per cell with the player's cell marked, then the frame
        /// and the help line.
        /// </summary>
        private void DrawMap(GameTime gameTime)
        {
            SpriteBatch spriteBatch = game.spriteBatch;
            Rectangle origin;
            Texture2D texture;

            int width = game.graphics.GraphicsDevice.Viewport.Width - 96;
            int height = game.graphics.GraphicsDevice.Viewport.Height - game.panel.Height - 96;

            // A map narrower than the space is centred; a wider one is held so its left edge is at
            // most 64 and its right edge at least 576.
            if (this.width * 16 < width)
            {
                miniMapLeft = 64 + (width - this.width * 16) / 2;
            }
            else
            {
                if (miniMapLeft > 64)
                    miniMapLeft = 64;
                else if ((miniMapLeft + this.width * 16) < 576)
                    miniMapLeft = 576 - this.width * 16;
            }

            // Same rule vertically, with limits 64 and 416, using one extra row for the bottom
            // bound.
            if (this.height * 16 < height)
            {
                miniMapTop = 64 + (height - this.height * 16) / 2;
            }
            else
            {
                if (miniMapTop > 64)
                    miniMapTop = 64;
                else if ((miniMapTop) < 416 - (this.height + 1) * 16)
                    miniMapTop = 416 - (this.height + 1) * 16;
            }

            // Draw the map
            for (int y = 0; y < this.height; y++)
            {
                if (miniMapTop + y * 16 > -16 && miniMapTop + y * 16 < game.defaultViewport.Height)
                {
                    for (int x = 0; x < this.width; x++)
                    {
                        if (miniMapLeft + x * 16 > -16 && miniMapLeft + x * 16 < game.defaultViewport.Width)
                        {
                            texture = game.tileManager.GetMiniMapTexture(zone, level, map[x, y], out origin);
                            spriteBatch.Draw(texture, new Vector2(miniMapLeft + x * 16, miniMapTop + y * 16), origin,
                                Color.Lerp(startColor, endColor, colourFade));
                        }
                    }
                }
            }

            // Draw the ship
            texture = game.tileManager.GetMiniShipTexture(player.Direction, out origin);
            // The ship marker uses the player's cell, not its pixel position.
            spriteBatch.Draw(texture, new Vector2(miniMapLeft + player.X * 16, miniMapTop + player.Y * 16), origin,
                     Color.Lerp(startColor, endColor, colourFade));

            // Draw frame
            game.frameRenderer.DrawFrameShell(new Rectangle(0, 0, 640, 448));
            // The gaps in the help text are filled by the button images drawn next.
            game.textRenderer.DrawText(Color.Green, game.graphics.GraphicsDevice.Viewport.Width / 2, game.graphics.GraphicsDevice.Viewport.Height - game.panel.Height - 64 + (14 / 2) + 2,
                "USE     /     TO SCROLL, PRESS     TO RETURN TO THE GAME", TextRenderer.Align.Centre);
            spriteBatch.Draw(buttonA, new Vector2(game.graphics.GraphicsDevice.Viewport.Width / 2 + 24 + 2, game.graphics.GraphicsDevice.Viewport.Height - game.panel.Height - 64 + 14 - 11 + 2), Color.White);
            spriteBatch.Draw(buttonDPad, new Vector2(game.graphics.GraphicsDevice.Viewport.Width / 2 - 24 * 6 + 2, game.graphics.GraphicsDevice.Viewport.Height - game.panel.Height - 64 + 14 - 11 + 2), Color.White);
            spriteBatch.Draw(buttonStick, new Vector2(game.graphics.GraphicsDevice.Viewport.Width / 2 - 24 * 8 + 2, game.graphics.GraphicsDevice.Viewport.Height - game.panel.Height - 64 + 14 - 11 + 2), Color.White);
        }

        /// <summary>
        /// Positions the camera, then draws the game or mini-map, the panel, the pause menu if
        /// paused and the whitening, inside one sprite batch.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            GraphicsDeviceManager graphics = game.graphics;
            SpriteBatch spriteBatch = game.spriteBatch;

            graphics.GraphicsDevice.Clear(Color.Black);

            int screenWidth = graphics.GraphicsDevice.Viewport.Width;
            int screenHeight = graphics.GraphicsDevice.Viewport.Height - game.panel.Height;

            // Centres the ship's 32-pixel box in the area above the panel. For example, with a
            // 640-wide screen and DrawX 100, mapLeft = 320 - 100 - 16 = 204, which the next check
            // limits to 0.
            mapLeft = screenWidth / 2 - player.DrawX - 16;
            mapTop = screenHeight / 2 - player.DrawY - 16;

            if (mapLeft > 0)
                mapLeft = 0;
            if (mapTop > 0)
                mapTop = 0;
            // The camera is kept from scrolling past the far edge, using (width - 1) × 64 as the
            // map's pixel extent.
            if (mapLeft < screenWidth - (width - 1) * 64)
                mapLeft = screenWidth - (width - 1) * 64;
            if (mapTop < screenHeight - (height - 1) * 64)
                mapTop = screenHeight - (height - 1) * 64;

            // A map narrower than the screen is centred horizontally, overriding the clamps.
            if ((width - 1) * 64 < screenWidth)
                mapLeft = (screenWidth - (width - 1) * 64) / 2;

            spriteBatch.Begin();

            if (gameMap)
            {
                DrawMap(gameTime);
            }
            else
            {
                DrawGame(gameTime);
            }

            // Draw the panel
            game.panel.Draw(gameTime);

            // Draw the pause menu
            if (gamePaused)
            {
                int frameWidth;
                int frameHeight;
                int left;
                int top;
                MenuPosition maxMenu;

                // Cheat mode uses a full-height frame to fit every entry; otherwise the frame is
                // 5/11 of the height.
                if (game.CheatMode)
                {
                    frameWidth = screenWidth / 2;
                    frameHeight = screenHeight;
                }
                else
                {
                    frameWidth = screenWidth / 2;
                    frameHeight = screenHeight * 5 / 11;
                }
                left = screenWidth / 2 - frameWidth / 2 + 64 - 16 - 8;
                top = screenHeight / 2 - frameHeight / 2 + 64 - 14;

                game.frameRenderer.DrawFrame(new Rectangle(screenWidth / 2 - frameWidth / 2, screenHeight / 2 - frameHeight / 2, frameWidth, frameHeight));
                game.textRenderer.DrawText(Color.Yellow, graphics.GraphicsDevice.Viewport.Width / 2 - (16 / 2), top,
                    "GAME PAUSED      ", TextRenderer.Align.Centre);
                top += 16 * 2;

                if (game.CheatMode)
                {
                    maxMenu = MenuPosition.End;
                }
                else
                {
                    maxMenu = MenuPosition.SkipThisArea;
                }
                // Lists entries up to, but not including, maxMenu, and draws a ship left of the
                // selected one.
                for (MenuPosition i = MenuPosition.ReturnToGame; i < maxMenu; i++)
                {
                    game.textRenderer.DrawText(Color.Green, graphics.GraphicsDevice.Viewport.Width / 2 - (16 / 2), top,
                        menuItems[(int)i], TextRenderer.Align.Centre);

                    if (menuPosition == i)
                    {
                        Texture2D texture;
                        Rectangle origin;
                        texture = game.tileManager.GetShipTexture(Direction.Right, false, 0, out origin);
                        spriteBatch.Draw(texture, new Vector2(left, top - 2 - 14 / 2), origin, Color.White);
                    }

                    top += 20;
                }
                top += 12;
                game.textRenderer.DrawText(Color.Yellow, game.graphics.GraphicsDevice.Viewport.Width / 2, top,
                    "PRESS     TO SELECT", TextRenderer.Align.Centre);
                spriteBatch.Draw(buttonA, new Vector2(game.graphics.GraphicsDevice.Viewport.Width / 2 - 24 - 2, top - 11 + 4 + 3), Color.White);
            }

            // The whitening is drawn last so it covers the game, panel and menu.
            game.whiten.Draw(gameTime);

            spriteBatch.End();
        }
    }
}
