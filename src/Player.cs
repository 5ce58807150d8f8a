/*
 * Controls the player's craft on a grid of 64-pixel tiles. It turns directional input into
 * per-axis velocities, moves the craft one pixel at a time and reacts to whatever tile the craft's
 * centre enters. Update is the per-frame entry point: it reads input and calls UpdateVelocity,
 * which relies on CalculateVelocity, CheckVelocityValidity and ValidateVelocity to keep movement
 * on one axis and aligned to the grid, then runs ProcessObject, ProcessMap and ProcessLava when
 * the centre tile changes. Damage, shield, lives, ammo, plasma and score live here and are
 * reported to the shared GameMain engine, panel, audio and level-end screen. Reset must run before
 * the first Update of each level because it allocates the key card array and restores energy and
 * timers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Inferno {
    public class Player {
        /// <summary>
        /// Energy lost per robot collision. Damage also compares its amount with this value to
        /// choose the lighter bump rumble, so any other caller passing 15 gets the same rumble.
        /// </summary>
        public const int BumpDamage = 15;

        /// <summary>
        /// Velocities are in pixels per Update call. MaxVelocity caps either axis, and
        /// SlideVelocity is the coasting speed at which the craft finishes its way to the next tile
        /// boundary once thrust stops.
        /// </summary>
        const int MaxVelocity = 8;
        const int SlideVelocity = 2;
        const int MaxLives = 5;
        const int DefaultEnergy = 72;

        /// <summary>
        /// These durations are TimeSpan ticks of 100 nanoseconds, measured against TotalGameTime,
        /// so 2,500,000 is a quarter second, 5,000,000 half a second and 10,000,000 one second.
        /// </summary>
        const long BumpTicks = 2500000;
        const long DamageTicks = 5000000;
        const long DeathTicks = 10000000;
        const long ShutdownDeathTime = 10000000;
        const long ShutdownFinishTime = 0;

        /// <summary>
        /// Rumble strengths passed to GamePad.SetVibration for both motors, within its 0 to 1
        /// range.
        /// </summary>
        const float DamageVibrate = 0.5f;
        const float DeathVibrate = 1.0f;
        const float BumpVibrate = 0.25f;
        /// <summary>
        /// PlayerKill exceeds the most energy the craft can hold, so one hit of this size always
        /// empties energy and costs a life unless the shield is up. ShieldStartTime counts Update
        /// calls, because Update lowers shieldTime by one each call.
        /// </summary>
        const int PlayerKill = 1000;
        const int ShieldStartTime = 180;
        /// <summary>
        /// CoolantTime is passed unchanged to GameEngine.AddCoolantTime. BulletFrequency is the
        /// minimum tick gap between shots while fire is held down.
        /// </summary>
        const long CoolantTime = 100000000;
        const long BulletFrequency = 5000000;
        const int TimeOutCount = 8;

        /// <summary>
        /// Per-update velocity change. The slow value is also the fixed deceleration used when an
        /// axis has no usable input, whichever acceleration is active.
        /// </summary>
        const double AccelerationSlow = 0.25;
        const double AccelerationFast = 1.0;

        /// <summary>
        /// Added to shieldTime by each shield pickup, so pickups stack on any time already left.
        /// </summary>
        public const int ShieldPickupTime = 360;

        /// <summary>
        /// Points per event. ProcessObject casts the chosen member to int and adds it both to score
        /// and through GameEngine.AddBonus.
        /// </summary>
        enum ScoreIncrease {
            Key = 100,
            Shield = 500,
            Coolant = 200,
            Thruster = 100,
            Extinguisher = 100,
            Laser = 200,
            Ammo = 50,
            MetalBit1 = 1000,
            MetalBit2 = 500,
            Energy1 = 100,
            Energy2 = 200,
            Life = 500,
            Lava = 5,
            RobotDestroyed = 200,
            MegaDamage = 50,
        }

        GameMain game;

        /// <summary>
        /// x and y hold the tile last reached exactly. drawX and drawY hold the pixel position of
        /// the tile-sized cell's top-left corner, so they equal x * 64 and y * 64 only while
        /// aligned.
        /// </summary>
        int x, y;
        int drawX, drawY;
        /// <summary>
        /// Pixel position at the end of the previous Update, used to detect when the centre enters
        /// a new tile. Reset sets both to -1.
        /// </summary>
        int oldDrawX, oldDrawY;
        Direction direction;
        /// <summary>
        /// At most one of the two velocities may be non-zero at a time; ValidateVelocity throws
        /// otherwise.
        /// </summary>
        double velocityX, velocityY;
        /// <summary>
        /// Current acceleration. Move also adds it to the input sums.
        /// </summary>
        double accel;
        /// <summary>
        /// True while coasting at SlideVelocity toward the next boundary without thrust.
        /// </summary>
        bool sliding;
        int score;
        /// <summary>
        /// Counts machine parts and ExtraLife2 pickups. On maps without an exit, the level ends
        /// when this reaches GameEngine.PickupTotal.
        /// </summary>
        int pickupCount;
        int lives, energy;
        int ammo, plasma, extinguisher;
        /// <summary>
        /// firedBullet stays true while fire is held, so repeat shots wait BulletFrequency.
        /// firedBulletFirstRun blocks firing until every fire input has been released once.
        /// </summary>
        bool firedBullet;
        bool firedBulletFirstRun;
        long firedBulletTime;
        /// <summary>
        /// vibrateEnd is the TotalGameTime tick after which Update stops the rumble.
        /// </summary>
        bool vibrating;
        long vibrateEnd;
        long shieldTime;
        /// <summary>
        /// Ensures GameEngine.KillPlayer runs only once when time or lives run out.
        /// </summary>
        bool killedPlayer;
        /// <summary>
        /// Update-call counters for the closing explosion sequence of zone 4, level 1.
        /// </summary>
        int explosionTick;
        int explosionAudioTick;
        /// <summary>
        /// Stops EndLevel from running more than once per level; Reset clears it.
        /// </summary>
        bool levelEnded;

        /// <summary>
        /// Setting the tile also snaps the pixel position to it, so X = 3 gives drawX 192.
        /// Velocities are left untouched.
        /// </summary>
        public int X {
            get { return x; }
            set {
                x = value;
                drawX = x * 64;
            }
        }

        public int Y {
            get { return y; }
            set {
                y = value;
                drawY = y * 64;
            }
        }

        /// <summary>
        /// Pixel position offset 16 into the cell. FireBullet spawns shots 32 pixels beyond it in
        /// the facing direction.
        /// </summary>
        public int DrawX {
            get { return drawX + 16; }
        }

        public int DrawY {
            get { return drawY + 16; }
        }

        /// <summary>
        /// Returns the pixel position, not the tile index. Bump compares these values between
        /// player and robot.
        /// </summary>
        public int TileX {
            get { return drawX; }
        }

        public int TileY {
            get { return drawY; }
        }

        /// <summary>
        /// Circle of radius 16 centred on the tile-sized cell.
        /// </summary>
        public BoundingSphere BBox {
            get { return new BoundingSphere { Center = new Vector3(drawX + 32, drawY + 32, 0), Radius = 16 }; }
        }

        /// <summary>
        /// The same circle shifted by the current velocities, each truncated toward zero, so a
        /// velocityX of 7.75 shifts it 7 pixels.
        /// </summary>
        public BoundingSphere NextBBox {
            get { return new BoundingSphere { Center = new Vector3(drawX + (int)velocityX + 32, drawY + (int)velocityY + 32, 0), Radius = 16}; 
            }
        }

        public Direction Direction {
            get { return direction; }
            set { direction = value; }
        }

        public int Score {
            get { return score; }
        }

        bool[] hasKeyCards;
        public bool[] HasKeyCards {
            get { return hasKeyCards; }
            set { hasKeyCards = value; }
        }

        /// <summary>
        /// Only one axis may move, so this returns the magnitude of whichever velocity is non-zero,
        /// checking X first, or 0 when stopped.
        /// </summary>
        public double Speed {
            get {
                if(velocityX != 0)
                    return Math.Abs(velocityX);
                if(velocityY != 0)
                    return Math.Abs(velocityY);
                return 0;
            }
        }

        /// <summary>
        /// True only while the fast acceleration is active, as after a thruster pickup.
        /// </summary>
        public bool Speedup {
            get {
                return (accel == AccelerationFast);
            }

            set {
                if(value)
                    accel = AccelerationFast;
                else
                    accel = AccelerationSlow;
            }
        }

        public int Energy {
            get { return energy; }
        }

        public int Lives {
            get { return lives; }
            set { lives = value; }
        }

        public int Ammo {
            get { return ammo; }
            set { ammo = value; }
        }

        public int Plasma {
            get { return plasma; }
            set { plasma = value; }
        }

        public int Extinguisher {
            get { return extinguisher; }
            set { extinguisher = value; }
        }

        /// <summary>
        /// Remaining shield in Update calls. While it is above zero, Damage does nothing.
        /// </summary>
        public long ShieldTime {
            get { return shieldTime; }
            set { shieldTime = value; }
        }

        public bool FiredBullet {
            get { return firedBullet; }
        }

        /// <summary>
        /// Write-only. Setting it true makes the craft ignore fire until all fire inputs are
        /// released.
        /// </summary>
        public bool FiredBulletFirstRun {
            set { firedBulletFirstRun = value; }
        }

        /// <summary>
        /// Only score, lives and ammo start here. Key cards, energy and movement are set by Reset,
        /// so Reset must run before Update or any pickup.
        /// </summary>
        public Player(GameMain game) {
            this.score = 0;
            this.lives = MaxLives;
            this.ammo = 0;
            this.game = game;

            game.panel.ResetPanel();
        }

        /// <summary>
        /// Prepares the craft for a new level by clearing movement, energy, timers and key cards.
        /// Score and lives carry over, and so does ammo outside level 99.
        /// </summary>
        public void Reset() {
            velocityX = 0.0;
            velocityY = 0.0;
            this.accel = Player.AccelerationSlow;
            this.sliding = false;
            this.pickupCount = 0;
            this.energy = DefaultEnergy;
            this.vibrating = false;
            this.firedBullet = false;
            this.firedBulletFirstRun = true;
            // -1 marks no previous position. The first Update then compares against tile (0, 0),
            // since (-1 + 32) / 64 is 0, so the start tile is processed unless it is tile (0, 0).
            this.oldDrawX = -1;
            this.oldDrawY = -1;

            levelEnded = false;

            explosionTick = 0;
            explosionAudioTick = 0;

            killedPlayer = false;

            // Level 99 starts with no ammo and no plasma, and with a starting shield only in zone
            // 4.
            if(game.gameEngine.Level == 99) {
                ammo = 0;
                if(game.gameEngine.Zone != 4)
                    shieldTime = 0;
                else
                    shieldTime = ShieldStartTime;
                extinguisher = 1;
                plasma = 0;
            } else {
                shieldTime = ShieldStartTime;
            
                // Zone 4 gives no extinguisher. Its level 1 starts with three plasma shots, which
                // FireBullet never spends in zone 4.
                if(game.gameEngine.Zone == 4) {
                    extinguisher = 0;
                    if(game.gameEngine.Level == 1) {
                        plasma = 3;
                        explosionTick = 0;
                        explosionAudioTick = 0;
                    } else
                        plasma = 0;
                } else {
                    extinguisher = 1;
                    plasma = 0;
                }
            }

            // One slot per key object, in the red, blue, green, gold order used by ProcessObject,
            // which toggles them.
            hasKeyCards = new bool[4];
            hasKeyCards[0] = false;
            hasKeyCards[1] = false;
            hasKeyCards[2] = false;
            hasKeyCards[3] = false;
        }

        public void LavaExtinguished() {
            score += (int)ScoreIncrease.Lava;
        }

        public void RobotDestroyed() {
            score += (int)ScoreIncrease.RobotDestroyed;
        }

        public void MegaDamaged() {
            score += (int)ScoreIncrease.MegaDamage;
        }

        public void AddBonus(int bonus) {
            score += bonus;
        }

        /// <summary>
        /// Turns the craft away from the robot on each axis where their pixel positions differ: a
        /// robot TileX of 128 against the player's 192 makes velocityX positive. A zero velocity
        /// stays zero. The bump sound plays even when the shield then blocks the damage.
        /// </summary>
        public void Bump(GameTime gameTime, Robot robot) {
            if(robot.TileX < TileX)
                velocityX = Math.Abs(velocityX);
            if(robot.TileX > TileX)
                velocityX = -Math.Abs(velocityX);
            if(robot.TileY < TileY)
                velocityY = Math.Abs(velocityY);
            if(robot.TileY > TileY)
                velocityY = -Math.Abs(velocityY);

            game.audioManager.PlaySound(AudioManager.Sound.Bump);
            Damage(gameTime, BumpDamage);
        }

        /// <summary>
        /// Does nothing while the shield lasts. Otherwise energy falls by amount, and at zero or
        /// below it refills to DefaultEnergy, a life is lost and a fresh ShieldStartTime shield
        /// begins. For example, starting at 72, the fifth bump of 15 leaves -3 and costs a life.
        /// </summary>
        public void Damage(GameTime gameTime, int amount) {
            if(shieldTime > 0)
                return;

            game.gameEngine.DamagePlayer(gameTime);

            energy = energy - amount;
            if(amount == BumpDamage)
                Vibrate(gameTime, BumpTicks, BumpVibrate);
            else
                Vibrate(gameTime, DamageTicks, DamageVibrate);

            if(energy <= 0) {
                energy = DefaultEnergy;

                // minus 1 life
                this.lives--;
                shieldTime = ShieldStartTime;

                game.gameEngine.LoseLife(gameTime);

                // do DeathVibrate
                Vibrate(gameTime, DeathTicks, DeathVibrate);
                // The death Vibrate call overwrote the hit rumble's end time with the longer death
                // rumble. With no lives left the level ends at once; Update's own end check then
                // finds EndLevel already done.
                if(lives == 0) {
                    EndLevel(gameTime);
                }
            }
        }

        /// <summary>
        /// vibrating is set even when vibration is disabled, so Update still clears it once
        /// TotalGameTime passes vibrateEnd. A new call replaces the end time of any rumble already
        /// running.
        /// </summary>
        public void Vibrate(GameTime gameTime, long ticks, float vibrate) {
            vibrating = true;
            vibrateEnd = gameTime.TotalGameTime.Ticks + ticks;
            if(game.Vibrate)
                GamePad.SetVibration(game.PlayerIndex, vibrate, vibrate);
        }

        /// <summary>
        /// Applies the object in tile (x, y). Each handled pickup sets a panel message, plays a
        /// sound, adds its points to score and GameEngine.AddBonus, then clears the cell to 0 so it
        /// is taken only once. Empty, exploding and time-out objects return without any of this,
        /// and unknown codes throw.
        /// </summary>
        private void ProcessObject(GameTime gameTime, int x, int y) {
            AudioManager.Sound sound;
            ScoreIncrease increase;

            switch(game.gameEngine.Objects[x, y]) {
                case GameEngine.ObjectNone:
                    return;

                case GameEngine.ObjectKeyRed:
                    // Key cards toggle rather than set, so taking the same key again flips its
                    // slot back.
                    hasKeyCards[0] = !hasKeyCards[0];
                    sound = AudioManager.Sound.PickupKey;
                    increase = ScoreIncrease.Key;
                    if(hasKeyCards[0])
                        game.panel.Message = "RED SECURITY BEAMS DEACTIVATED";
                    else
                        game.panel.Message = "RED SECURITY BEAMS ACTIVATED";
                    break;

                case GameEngine.ObjectKeyBlue:
                    hasKeyCards[1] = !hasKeyCards[1];
                    sound = AudioManager.Sound.PickupKey;
                    increase = ScoreIncrease.Key;
                    if(hasKeyCards[1])
                        game.panel.Message = "YELLOW SECURITY BEAMS DEACTIVATED";
                    else
                        game.panel.Message = "YELLOW SECURITY BEAMS ACTIVATED";
                    break;

                case GameEngine.ObjectKeyGreen:
                    hasKeyCards[2] = !hasKeyCards[2];
                    sound = AudioManager.Sound.PickupKey;
                    increase = ScoreIncrease.Key;
                    if(hasKeyCards[2])
                        game.panel.Message = "GREEN SECURITY BEAMS DEACTIVATED";
                    else
                        game.panel.Message = "GREEN SECURITY BEAMS ACTIVATED";
                    break;

                case GameEngine.ObjectKeyGold:
                    hasKeyCards[3] = !hasKeyCards[3];
                    sound = AudioManager.Sound.PickupKey;
                    increase = ScoreIncrease.Key;
                    if(hasKeyCards[3])
                        game.panel.Message = "BLUE SECURITY BEAMS DEACTIVATED";
                    else
                        game.panel.Message = "BLUE SECURITY BEAMS ACTIVATED";
                    break;

                case GameEngine.ObjectPlayerShield:
                    sound = AudioManager.Sound.PickupShield;
                    increase = ScoreIncrease.Shield;
                    game.panel.Message = "ELECTRON SHIELD";
                    // Adds to any remaining shield rather than replacing it.
                    shieldTime += ShieldPickupTime;
                    break;

                case GameEngine.ObjectTime:
                    sound = AudioManager.Sound.PickupTime;
                    increase = ScoreIncrease.Coolant;
                    game.panel.Message = "AREA COOLANT - EXTRA TIME!";
                    game.gameEngine.AddCoolantTime(CoolantTime);
                    break;

                case GameEngine.ObjectSpeedup:
                    sound = AudioManager.Sound.PickupSpeedup;
                    increase = ScoreIncrease.Thruster;
                    game.panel.Message = "TURBO THRUSTER UPGRADE";
                    // Lasts for the rest of the level; Reset restores the slow acceleration.
                    accel = AccelerationFast;
                    break;

                case GameEngine.ObjectPower:
                    sound = AudioManager.Sound.PickupPower;
                    increase = ScoreIncrease.Extinguisher;
                    game.panel.Message = "PLASMA EXTINGUISHER UPGRADE";
                    extinguisher = 2;
                    break;

                case GameEngine.ObjectLaser:
                    sound = AudioManager.Sound.PickupLaser;
                    increase = ScoreIncrease.Laser;
                    game.panel.Message = "THREE PLASMA LASER BLASTS";
                    // Sets plasma to three rather than adding to it, so unused shots do not stack.
                    plasma = 3;
                    break;

                case GameEngine.ObjectAmmo:
                    sound = AudioManager.Sound.PickupAmmo;
                    increase = ScoreIncrease.Ammo;
                    game.panel.Message = "5 UNITS AMMUNITION UPGRADE";
                    ammo += 5;
                    break;

                case GameEngine.ObjectPart1:
                case GameEngine.ObjectPart2:
                case GameEngine.ObjectPart3:
                case GameEngine.ObjectPart4:
                case GameEngine.ObjectPart5:
                case GameEngine.ObjectPart6:
                case GameEngine.ObjectPart7:
                case GameEngine.ObjectPart8:
                case GameEngine.ObjectPart9:
                case GameEngine.ObjectPart10:
                case GameEngine.ObjectPart11:
                case GameEngine.ObjectExit2:
                    sound = AudioManager.Sound.Pickup;
                    game.panel.Message = "ELECTRONIC MACHINE PARTS";
                    // Odd object codes score MetalBit1 (1000) and even ones MetalBit2 (500). Every
                    // part in this group, ObjectExit2 included, counts toward PickupTotal.
                    if((game.gameEngine.Objects[x, y] & 1) == 1)
                        increase = ScoreIncrease.MetalBit1;
                    else
                        increase = ScoreIncrease.MetalBit2;
                    pickupCount++;
                    break;

                case GameEngine.ObjectEnergy1:
                case GameEngine.ObjectEnergy2:
                    sound = AudioManager.Sound.PickupEnergy;
                    // Refills energy to DefaultEnergy instead of adding to it.
                    energy = DefaultEnergy;
                    game.panel.Message = "EXTRA ENERGY CELLS";
                    // Odd codes give Energy1 (100) and even ones give Energy2 (200).
                    if((game.gameEngine.Objects[x, y] & 1) == 1)
                        increase = ScoreIncrease.Energy1;
                    else
                        increase = ScoreIncrease.Energy2;
                    break;

                case GameEngine.ObjectExtraLife1:
                case GameEngine.ObjectExtraLife2:
                    sound = AudioManager.Sound.PickupLife;
                    increase = ScoreIncrease.Life;
                    game.panel.Message = "EXTRA LAYER OF ARMOUR !";
                    // Lives stay capped at MaxLives, but the points are still given. Only
                    // ExtraLife2 counts toward PickupTotal.
                    if(lives < MaxLives)
                        lives++;
                    if(game.gameEngine.Objects[x, y] == GameEngine.ObjectExtraLife2)
                        pickupCount++;
                    break;

                // These leave the cell unchanged and give no sound or points.
                case GameEngine.ObjectExplode1:     // not pickable at the moment
                case GameEngine.ObjectExplode2:     // not pickable at the moment
                case GameEngine.ObjectTimeOut1:     // not pickable at the moment
                case GameEngine.ObjectTimeOut2:     // not pickable at the moment
                    return;
                
                default:
                    throw new Exception("Unrecognised object found " + game.gameEngine.Objects[x, y]);
            }

            game.audioManager.PlaySound(sound);
            score += (int)increase;
            game.gameEngine.AddBonus(gameTime, (int)increase);

            game.gameEngine.Objects[x, y] = 0;
        }

        /// <summary>
        /// Entering a tile whose map value's low byte is marked Door in the tile characteristics
        /// deals PlayerKill damage and throws the craft back the way it came at MaxVelocity. The
        /// vertical velocity is checked first, and with both velocities zero the craft is sent
        /// right. Damage is skipped while shielded, but the bounce always happens.
        /// </summary>
        private void ProcessMap(GameTime gameTime, int x, int y) {
            if(game.tileManager.Characteristics[game.gameEngine.Map[x, y] & 0xFF].Door) {
                game.audioManager.PlaySound(AudioManager.Sound.Explo);

                Damage(gameTime, PlayerKill);

                game.panel.Message = "ATTACKING ACTIVE SECURITY BEAMS IS FUTILE";
                if(velocityY > 0) {
                    direction = Direction.Up;
                    velocityY = -MaxVelocity;
                    sliding = false;
                } else if(velocityY < 0) {
                    direction = Direction.Down;
                    velocityY = MaxVelocity;
                    sliding = false;
                } else if(velocityX > 0) {
                    direction = Direction.Left;
                    velocityX = -MaxVelocity;
                    sliding = false;
                } else {
                    direction = Direction.Right;
                    velocityX = MaxVelocity;
                    sliding = false;
                }
            }
        }

        /// <summary>
        /// Map values whose low byte lies between 1 and 15 are passed to GameEngine.AddExtinguish
        /// for the tile entered. A low byte of 0, or of 16 and above, is left alone.
        /// </summary>
        private void ProcessLava(GameTime gameTime, int x, int y) {
            if((game.gameEngine.Map[x, y] & 0xFF) > 0 && (game.gameEngine.Map[x, y] & 0xFF) < 16) {
                game.gameEngine.AddExtinguish(x, y);
            }
        }

        /// <summary>
        /// Acts once per level. A death or timeout asks the engine for a ShutdownDeathTime shutdown
        /// and finishing asks for ShutdownFinishTime; the counts are then copied to the level-end
        /// screen and the game state switches to EndLevel. Because remaining time is tested as well
        /// as lives, a timeout with lives left still takes the death timing.
        /// </summary>
        public void EndLevel(GameTime gameTime) {
            if(levelEnded)
                return;

            levelEnded = true;

            if(lives == 0 || game.gameEngine.TimeRemaining <= 0)
                game.gameEngine.EndLevel(gameTime, ShutdownDeathTime);
            else
                game.gameEngine.EndLevel(gameTime, ShutdownFinishTime);

            game.levelEnd.PickupCount = pickupCount;
            game.levelEnd.PowerupCount = 0;
            game.levelEnd.TimeRemaining = game.gameEngine.TimeRemaining;
            game.levelEnd.Plasma = plasma;
            game.levelEnd.Ammo = ammo;
            game.levelEnd.Energy = energy;
            game.levelEnd.Lives = lives;
            game.levelEnd.SetLevel(game.gameEngine.Zone, game.gameEngine.Level);
            game.gameState.SetState(GameState.State.EndLevel);
        }

        /// <summary>
        /// Only decrements lives. Unlike Damage, it does not refill energy, start a shield or end
        /// the level at zero.
        /// </summary>
        public void LoseLife() {
            lives--;
        }

        /// <summary>
        /// Fires once per press and, while fire is held, again after more than BulletFrequency
        /// ticks: a shot at tick 0 allows the next only once TotalGameTime passes 5,000,000. Plasma
        /// is spent before ammo and is not consumed in zone 4. The repeat timer starts before ammo
        /// is checked, so holding fire with nothing to shoot still waits the full delay.
        /// </summary>
        private void FireBullet(GameTime gameTime) {
            if(firedBulletFirstRun)
                return;

            if(firedBullet)
                if(firedBulletTime + BulletFrequency >= gameTime.TotalGameTime.Ticks)
                    return;

            firedBullet = true;
            firedBulletTime = gameTime.TotalGameTime.Ticks;

            Bullet.BulletType bulletType;

            AudioManager.Sound sound;

            if(plasma > 0) {
                bulletType = Bullet.BulletType.PlayerLaser;
                if(game.gameEngine.Zone != 4)
                    plasma--;
                sound = AudioManager.Sound.Laser;
            } else {
                if(ammo > 0) {
                    bulletType = Bullet.BulletType.PlayerBullet;
                    ammo--;
                    // The final bullet gets its own sound.
                    if(ammo == 0)
                        sound = AudioManager.Sound.FireLastBullet;
                    else
                        sound = AudioManager.Sound.Fire;
                } else
                    return;
            }

            game.audioManager.PlaySound(sound);

            // The spawn point is 32 pixels past DrawX and DrawY in the facing direction, so facing
            // right from drawX 128 gives firedX 176.
            int firedX, firedY;
            switch(direction) {
                case Direction.Up:
                    firedX = DrawX;
                    firedY = DrawY - 32;
                    break;

                case Direction.Right:
                    firedX = DrawX + 32;
                    firedY = DrawY;
                    break;

                case Direction.Down:
                    firedX = DrawX;
                    firedY = DrawY + 32;
                    break;

                case Direction.Left:
                    firedX = DrawX - 32;
                    firedY = DrawY;
                    break;

                default:
                    throw new Exception("Unknown direction");
            }

            game.gameEngine.AddBullet(bulletType, firedX, firedY, direction);
        }

        /// <summary>
        /// Maps a pixel position to the tile holding the craft's centre, so a tile counts as
        /// entered halfway through the move: drawX 95 gives (95 + 32) / 64 = 1, while drawX 96
        /// gives 2.
        /// </summary>
        private void GetProcessPosition(int drawX, int drawY, out int processX, out int processY) {
            int centreX = drawX + 32;
            int centreY = drawY + 32;

            processX = centreX / 64;
            processY = centreY / 64;
        }

        /// <summary>
        /// x and y change only on an exact boundary, so between tiles they keep the last tile
        /// reached. Moving right from drawX 128, x stays 2 until drawX reaches 192; moving left, it
        /// stays 2 until drawX reaches 64.
        /// </summary>
        private void UpdateAbsolutePosition() {
            if(this.drawX % 64 == 0)
                this.x = this.drawX / 64;
            if(this.drawY % 64 == 0)
                this.y = this.drawY / 64;
        }

        /// <summary>
        /// On an exact boundary, any velocity heading into a square that GetMapSquareAccess refuses
        /// is zeroed and sliding ends. Off a boundary nothing changes here, as the craft is already
        /// between two tiles. The invariants are checked afterwards.
        /// </summary>
        public void CheckVelocityValidity() {
            if(!game.gameEngine.GetMapSquareAccess(x, y, Direction.Left, false))
                if(drawX % 64 == 0)
                    if(velocityX < 0) {
                        velocityX = 0;
                        sliding = false;
                }

            if(!game.gameEngine.GetMapSquareAccess(x, y, Direction.Right, false))
                if(drawX % 64 == 0)
                    if(velocityX > 0) {
                        velocityX = 0;
                        sliding = false;
                }

            if(!game.gameEngine.GetMapSquareAccess(x, y, Direction.Up, false))
                if(drawY % 64 == 0)
                    if(velocityY < 0) {
                        velocityY = 0;
                        sliding = false;
                }

            if(!game.gameEngine.GetMapSquareAccess(x, y, Direction.Down, false))
                if(drawY % 64 == 0)
                    if(velocityY > 0) {
                        velocityY = 0;
                        sliding = false;
                }

            ValidateVelocities();
        }

        /// <summary>
        /// Checks both axes, each against the other.
        /// </summary>
        public void ValidateVelocities() {
            ValidateVelocity(velocityX, drawX, 64, velocityY, drawY, 64);
            ValidateVelocity(velocityY, drawY, 64, velocityX, drawX, 64);
        }

        /// <summary>
        /// Throws when a movement rule breaks. Sliding needs one axis at plus or minus
        /// SlideVelocity, a moving axis needs the other axis aligned to its tile size, a stopped
        /// axis must itself be aligned, and the two axes may not both move.
        /// </summary>
        public void ValidateVelocity(double velocity, double draw, double tileSize, double otherVelocity, double otherDraw, double otherTileSize) {
            if(sliding && Math.Abs(velocity) != SlideVelocity && Math.Abs(otherVelocity) != SlideVelocity)
                throw new Exception("We're sliding but our velocity isn't SlideVelocity");

            if(velocity != 0 && otherDraw % otherTileSize != 0)
                throw new Exception("Velocity is non-zero, but we're not on a suitable tile boundary");

            if(velocity == 0 && draw % tileSize != 0)
                    throw new Exception("Velocity is zero, but we're not on a suitable tile boundary");

            if(velocity != 0 && otherVelocity != 0)
                throw new Exception("Both velocities are non-zero");
        }

        /// <summary>
        /// Updates one axis's velocity from that axis's input. Input counts only while the other
        /// axis is stopped, and thrust applies only if this axis is already moving or the other
        /// axis is aligned, so the craft can turn only at boundaries. Without usable input the axis
        /// decays by AccelerationSlow down to SlideVelocity and then slides. input is passed by
        /// reference but never changed.
        /// </summary>
        public void CalculateVelocity(ref double input, ref double velocity, double draw, double tileSize, ref double otherVelocity, double otherDraw, double otherTileSize) {
            ValidateVelocity(velocity, draw, tileSize, otherVelocity, otherDraw, otherTileSize);

            if(input != 0 && otherVelocity == 0) {
                if(velocity != 0 || otherDraw % otherTileSize == 0) {
                    // Input against the slide cancels it to 0 before accelerating. Input along the
                    // slide keeps the 2 and builds on it.
                    if(sliding) {
                        if(input > 0 && velocity == -SlideVelocity)
                            velocity = 0;

                        if(input < 0 && velocity == SlideVelocity)
                            velocity = 0;

                        sliding = false;
                    }

                    // For example, velocity 7.5 with fast accel 1.0 would reach 8.5 and is clamped
                    // to MaxVelocity 8.
                    if(input > 0) {
                        velocity = velocity + accel;
                        if(velocity > MaxVelocity)
                            velocity = MaxVelocity;
                    }

                    if(input < 0) {
                        velocity = velocity - accel;
                        if(velocity < -MaxVelocity)
                            velocity = -MaxVelocity;
                    }
                }

                // A velocity cancelled to exactly 0 off the grid cannot stay stopped, so it
                // becomes a slide in the input direction: 1.0 reversed by fast accel 1.0 gives 0,
                // then -2.
                if(velocity == 0)
                    if(draw % tileSize != 0)
                        if(input > 0) {
                            velocity = SlideVelocity;
                            sliding = true;
                        } else {
                            velocity = -SlideVelocity;
                            sliding = true;
                        }
                    else
                        sliding = false;

                CheckVelocityValidity();
                ValidateVelocity(velocity, draw, tileSize, otherVelocity, otherDraw, otherTileSize);
            } else {
                // For example, 8 falls by 0.25 per call to 2.25, and the next call's 2.0 is held
                // as a slide. UpdateVelocity then stops the slide at the next boundary.
                if(velocity > 0) {
                    velocity = velocity - AccelerationSlow;
                    if(velocity <= SlideVelocity) {
                        velocity = SlideVelocity;
                        sliding = true;
                    }
                }

                if(velocity < 0) {
                    velocity = velocity + AccelerationSlow;
                    if(velocity >= -SlideVelocity) {
                        velocity = -SlideVelocity;
                        sliding = true;
                    }
                }

                CheckVelocityValidity();
                ValidateVelocity(velocity, draw, tileSize, otherVelocity, otherDraw, otherTileSize);
            }
        }

        /// <summary>
        /// Drops the perpendicular velocity when input on the other axis arrives at an aligned
        /// position, which clears the way for a turn.
        /// </summary>
        public void ResetDirections(double inputX, double inputY) {
            if(inputX != 0 && drawY % 64 == 0)
                velocityY = 0;

            if(inputY != 0 && drawX % 64 == 0)
                velocityX = 0;
        }

        /// <summary>
        /// The axis that is not moving is calculated first. When ResetDirections has just zeroed
        /// the moving axis at a boundary, the perpendicular axis sees a stopped partner and starts
        /// accelerating; the old axis then sees it moving and stays at 0. Without a reset, the
        /// stationary axis sees the other still moving and is left alone.
        /// </summary>
        public void RecalculateVelocity(double inputX, double inputY, bool reset) {
            if(velocityX != 0) {
                if(reset)
                    ResetDirections(inputX, inputY);

                CalculateVelocity(ref inputY, ref velocityY, drawY, 64, ref velocityX, drawX, 64);
                CalculateVelocity(ref inputX, ref velocityX, drawX, 64, ref velocityY, drawY, 64);
            } else {
                if(reset)
                    ResetDirections(inputX, inputY);

                CalculateVelocity(ref inputX, ref velocityX, drawX, 64, ref velocityY, drawY, 64);
                CalculateVelocity(ref inputY, ref velocityY, drawY, 64, ref velocityX, drawX, 64);
            }
        }

        /// <summary>
        /// Moves the craft for one Update. Velocities are recalculated, then the craft steps one
        /// pixel at a time for the whole-number part of the speed, so every tile boundary is seen.
        /// At each step a slide without input stops on a boundary and walls stop movement.
        /// Perpendicular input toward an open square at a boundary recalculates with reset and ends
        /// the loop, dropping the remaining pixels for this call.
        /// </summary>
        public void UpdateVelocity(double inputX, double inputY) {
            UpdateAbsolutePosition();
            RecalculateVelocity(inputX, inputY, false);

            if(velocityX != 0 && drawY % 64 != 0)
                throw new Exception("VelocityX is non zero, but we're not on a Y-tile boundary");
            if(velocityY != 0 && drawX % 64 != 0)
                throw new Exception("VelocityY is non zero, but we're not on a X-tile boundary");

            int iterations = 0;

            // Only the integer part moves the craft, so 2.75 gives 2 pixels and 0.25 gives none.
            if(velocityX != 0)
                iterations = (int)Math.Abs(velocityX);
            else if(velocityY != 0)
                iterations = (int)Math.Abs(velocityY);
            else if(velocityX != 0 && velocityY != 0)
                throw new Exception("Both X and Y velocities are non-zero");

            UpdateAbsolutePosition();
            CheckVelocityValidity();

            for(; iterations > 0; iterations--) {
                if(velocityX != 0)
                    drawX += (int)(velocityX / Math.Abs(velocityX));

                if(velocityY != 0)
                    drawY += (int)(velocityY / Math.Abs(velocityY));

                if(inputX == 0)
                    if(Math.Abs(velocityX) == SlideVelocity)
                        if(drawX % 64 == 0) {
                            velocityX = 0;
                            sliding = false;
                        }

                if(inputY == 0)
                    if(Math.Abs(velocityY) == SlideVelocity)
                        if(drawY % 64 == 0) {
                            velocityY = 0;
                            sliding = false;
                        }

                UpdateAbsolutePosition();
                CheckVelocityValidity();

                // A turn is tried only when aligned on the moving axis and the map allows the new
                // direction from the current tile.
                if(velocityY != 0 && drawY % 64 == 0) {
                    if(inputX > 0 && game.gameEngine.GetMapSquareAccess(x, y, Direction.Right, false)) {
                        RecalculateVelocity(inputX, inputY, true);
                        break;
                    }

                    if(inputX < 0 && game.gameEngine.GetMapSquareAccess(x, y, Direction.Left, false)) {
                        RecalculateVelocity(inputX, inputY, true);
                        break;
                    }
                }

                if(velocityX != 0 && drawX % 64 == 0) {
                    if(inputY > 0 && game.gameEngine.GetMapSquareAccess(x, y, Direction.Down, false)) {
                        RecalculateVelocity(inputX, inputY, true);
                        break;
                    }

                    if(inputY < 0 && game.gameEngine.GetMapSquareAccess(x, y, Direction.Up, false)) {
                        RecalculateVelocity(inputX, inputY, true);
                        break;
                    }
                }
            }

            UpdateAbsolutePosition();
            CheckVelocityValidity();
            
            // Facing follows velocity, with X overriding Y. Then, at an aligned position,
            // perpendicular input toward an open square sets the facing even if no movement
            // starts, and X input wins over Y.
            if(velocityY > 0)
                direction = Direction.Down;
            if(velocityY < 0)
                direction = Direction.Up;
            if(velocityX > 0)
                direction = Direction.Right;
            if(velocityX < 0)
                direction = Direction.Left;

            if(drawX % 64 == 0) {
                if(inputY > 0 && game.gameEngine.GetMapSquareAccess(x, y, Direction.Down, false))
                    direction = Direction.Down;

                if(inputY < 0 && game.gameEngine.GetMapSquareAccess(x, y, Direction.Up, false))
                    direction = Direction.Up;
            }

            if(drawY % 64 == 0) {
                if(inputX > 0 && game.gameEngine.GetMapSquareAccess(x, y, Direction.Right, false))
                    direction = Direction.Right;

                if(inputX < 0 && game.gameEngine.GetMapSquareAccess(x, y, Direction.Left, false))
                    direction = Direction.Left;
            }

            ValidateVelocities();
        }

        /// <summary>
        /// One frame: stop an expired rumble, tick down the shield, read directions and fire unless
        /// controls are locked, move, process a newly entered tile, then check for the end of the
        /// level.
        /// </summary>
        public void Update(GameTime gameTime) {
            double inputX = 0, inputY = 0;

            if(vibrating) {
                if(gameTime.TotalGameTime.Ticks > vibrateEnd) {
                    if(game.Vibrate)
                        GamePad.SetVibration(game.PlayerIndex, 0, 0);
                    vibrating = false;
                }
            }

            if(shieldTime > 0)
                shieldTime--;

            // Each held direction adds or subtracts accel, so opposite directions cancel to 0 and
            // count as no input.
            if(!game.gameEngine.ControlsLocked) {
                if(game.inputManager.CheckUp(gameTime))
                    Move(gameTime, Direction.Up, ref inputX, ref inputY);
                if(game.inputManager.CheckDown(gameTime))
                    Move(gameTime, Direction.Down, ref inputX, ref inputY);
                if(game.inputManager.CheckLeft(gameTime))
                    Move(gameTime, Direction.Left, ref inputX, ref inputY);
                if(game.inputManager.CheckRight(gameTime))
                    Move(gameTime, Direction.Right, ref inputX, ref inputY);

                if(game.inputManager.IsKeyDown(Keys.Enter) || game.inputManager.IsButtonDown(Buttons.A) || game.inputManager.IsButtonDown(Buttons.RightTrigger))
                    FireBullet(gameTime);

                // Releasing every fire input re-arms immediate firing and lifts the first-run
                // block.
                if(game.inputManager.IsKeyUp(Keys.Enter) && game.inputManager.IsButtonUp(Buttons.A) && game.inputManager.IsButtonUp(Buttons.RightTrigger)) {
                    firedBullet = false;
                    firedBulletFirstRun = false;
                }
            }

            UpdateVelocity(inputX, inputY);

            int processX, processY, lastProcessX, lastProcessY;

            // Tiles are processed only when the centre tile differs from last call's, so an object
            // or beam triggers once per entry. With no lives left, nothing is processed.
            if(lives > 0) {
                GetProcessPosition(drawX, drawY, out processX, out processY);
                GetProcessPosition(oldDrawX, oldDrawY, out lastProcessX, out lastProcessY);
                if(processX != lastProcessX || processY != lastProcessY) {
                    ProcessObject(gameTime, processX, processY);
                    ProcessMap(gameTime, processX, processY);
                    ProcessLava(gameTime, processX, processY);
                }
            }

            oldDrawX = drawX;
            oldDrawY = drawY;

            // Out of time or lives, level 99 clears every remaining object and adds an explosion
            // 16 pixels into its tile, while other levels kill the player once. EndLevel's guard
            // means later calls change nothing.
            if(game.gameEngine.TimeRemaining <= 0 || lives == 0) {
                if(game.gameEngine.Level == 99) {
                    int x, y;
                    for(x = 0; x < game.gameEngine.Width; x++) {
                        for(y = 0; y < game.gameEngine.Height; y++) {
                            if(game.gameEngine.Objects[x, y] != 0) {
                                game.gameEngine.Objects[x, y] = 0;
                                game.gameEngine.AddExplosion(gameTime, 1, x * 64 + 16, y * 64 + 16);
                            }
                        }
                    }
                } else {

                    if(!killedPlayer) {
                        killedPlayer = true;
                        game.gameEngine.KillPlayer(gameTime);
                    }
                }

                EndLevel(gameTime);
            }

            // A map with an exit ends only when the exit is open and the craft is stopped with its
            // tile position on it; since stopped axes are aligned, x and y then match drawX and
            // drawY. Maps that have no exit and are not zone 4, level 1 end when pickupCount
            // reaches PickupTotal.
            if(game.gameEngine.ExitX != -1 && game.gameEngine.ExitY != -1) {
                if(game.gameEngine.ExitOpen)
                    if(velocityX == 0 && velocityY == 0)
                        if(x == game.gameEngine.ExitX && y == game.gameEngine.ExitY) {
                            EndLevel(gameTime);
                            return;
                        }
            } else if(game.gameEngine.Zone == 4 && game.gameEngine.Level == 1) {
                if(game.gameEngine.GunsRemaining == 0) {
                    explosionTick++;
                    explosionAudioTick++;

                    if(explosionTick == 2) {
                        if(explosionAudioTick == 4) {
                            game.audioManager.PlaySound(AudioManager.Sound.Explo);
                            explosionAudioTick = 0;
                        }

                        score += (int)ScoreIncrease.MegaDamage;
                        game.gameEngine.AddExplosion(gameTime, 4, game.random.Next(game.graphics.GraphicsDevice.Viewport.Width / 4, game.graphics.GraphicsDevice.Viewport.Width * 3 / 4), game.random.Next(game.graphics.GraphicsDevice.Viewport.Height / 4, game.graphics.GraphicsDevice.Viewport.Height * 3 / 4));
                        explosionTick = 0;
                    } else
                        EndLevel(gameTime);
                } 
            } else if(pickupCount == game.gameEngine.PickupTotal)
                EndLevel(gameTime);
        }

        /// <summary>
        /// Adds this call's acceleration to the input sum for the matching axis. CalculateVelocity
        /// uses only the sign of that sum and takes the size of the change from accel again.
        /// gameTime is not used.
        /// </summary>
        public void Move(GameTime gameTime, Direction direction, ref double velX, ref double velY) {
            switch(direction) {
                case Direction.Up:
                    velY = velY - accel;
                    break;
                case Direction.Down:
                    velY = velY + accel;
                    break;
                case Direction.Left:
                    velX = velX - accel;
                    break;
                case Direction.Right:
                    velX = velX + accel;
                    break;
                default:
                    throw new Exception("Unknown direction");
            }

        }
    }
}
