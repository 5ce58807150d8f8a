using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Inferno
{
    /// <summary>
    /// The main game object: creates every part of the game, loads
    /// the content and hands each frame to the current screen
    /// </summary>
    public class GameMain : Game
    {
        public GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;
        public Random random;

        public TileManager tileManager;
        public TextRenderer textRenderer;
        public FrameRenderer frameRenderer;
        public AudioManager audioManager;
        public InputManager inputManager;
        public StorageManager storageManager;
        public PurchaseManager purchaseManager;
        public GameEngine gameEngine;
        public GameState gameState;
        public Panel panel;
        public LevelStart levelStart;
        public LevelEnd levelEnd;
        public MenuScreen menuScreen;
        public GameInfo gameInfo;
        public GameComplete gameComplete;
        public Whiten whiten;
        public Blacken blacken;

        public InfernoZoneData[] zoneData;

        // Passcodes for zones 1-5, and the last one for the final bonus level
        public string[] passwords = { "AXYAXYAX", "XXAYYAXA", "YAXXAYYX", "AYYXXAAY", "XYAYAXXY", "YYXAXAYA" };
        public string cheatPassword = "XAXAYYXY";
        public string disableTrialPassword = null;

        public Viewport defaultViewport;
        public Viewport gameViewport;

        private bool cheatMode;
        private bool vibrate;
        private bool useKeyboard;
        private PlayerIndex playerIndex;

        public GameMain()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 640;
            graphics.PreferredBackBufferHeight = 512;
            Content = new InfernoContentManager(Services, "Content");
            random = new Random();

            tileManager = new TileManager(this);
            textRenderer = new TextRenderer(this);
            frameRenderer = new FrameRenderer(this);
            audioManager = new AudioManager(this);
            inputManager = new InputManager(this);
            storageManager = new StorageManager(this);
            purchaseManager = new PurchaseManager(this);
            gameEngine = new GameEngine(this);
            gameState = new GameState(this);
            panel = new Panel(this);
            levelStart = new LevelStart(this);
            levelEnd = new LevelEnd(this);
            menuScreen = new MenuScreen(this);
            gameInfo = new GameInfo(this);
            gameComplete = new GameComplete(this);
            whiten = new Whiten(this);
            blacken = new Blacken(this);

            vibrate = true;
            playerIndex = PlayerIndex.One;

            Components.Add(new GamerServicesComponent(this));
            SignedInGamer.SignedOut += delegate { menuScreen.SetMenuState(MenuScreen.MenuState.SignedOut); };
        }

        public bool CanDisableTrialMode
        {
            get { return false; }
        }

        public bool TrialModeDisabled
        {
            get { return false; }
            set { }
        }

        public bool CheatMode
        {
            get { return cheatMode; }
            set { cheatMode = value; }
        }

        public bool Vibrate
        {
            get { return vibrate; }
            set { vibrate = value; }
        }

        public bool UseKeyboard
        {
            get { return useKeyboard; }
            set { useKeyboard = value; }
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
            set { playerIndex = value; }
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            defaultViewport = GraphicsDevice.Viewport;
            gameViewport = defaultViewport;
            gameViewport.Height = defaultViewport.Height - panel.Height;

            tileManager.LoadContent();
            textRenderer.LoadContent();
            panel.LoadContent();
            gameEngine.LoadContent();
            levelStart.LoadContent();
            levelEnd.LoadContent();
            menuScreen.LoadContent();
            gameInfo.LoadContent();
            gameComplete.LoadContent();
            whiten.LoadContent();
            blacken.LoadContent();
            whiten.Initialize();
            blacken.Initialize();
            audioManager.Initialize();

            zoneData = new InfernoZoneData[5];
            for (int zone = 0; zone < zoneData.Length; zone++)
            {
                zoneData[zone] = Content.Load<InfernoZoneData>("Zones/Zone" + zone);
            }
        }

        protected override void Update(GameTime gameTime)
        {
            inputManager.Update();
            audioManager.Update();
            storageManager.Update();
            purchaseManager.Update();
            gameState.Update(gameTime);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            gameState.Draw(gameTime);

            base.Draw(gameTime);
        }
    }
}
