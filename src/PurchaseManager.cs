/*
 * Drives the console purchase flow as a small state machine polled once per frame. StartPurchase
 * picks the first state, Update moves between states as guide dialogs open and close, and
 * InProgress stays true until the flow returns to None. LevelStart watches InProgress before
 * checking whether the game is still in trial mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;

namespace Inferno
{
    public class PurchaseManager
    {
        private enum PurchaseState
        {
            None,
            NotLoggedIn,
            WaitingForGuestDialog,
            WaitingForLoggedIn,
            Marketplace,
            WaitingForMarketplace
        }

        private GameMain game;
        /// <summary>
        /// Handle of the message box started in NotLoggedIn, read back in WaitingForGuestDialog.
        /// </summary>
        private IAsyncResult result;
        private PurchaseState purchaseState;

        public PurchaseManager(GameMain game)
        {
            this.game = game;
            this.purchaseState = PurchaseState.None;
            this.result = null;
        }

        public bool InProgress
        {
            get { return (purchaseState != PurchaseState.None); }
        }

        public void StartPurchase()
        {
            SignedInGamer gamer = Gamer.SignedInGamers[game.PlayerIndex];
            // A signed-in profile allowed to buy goes straight to the store; anyone else,
            // including an empty slot, starts in NotLoggedIn.
            if (gamer != null && gamer.Privileges.AllowPurchaseContent)
            {
                purchaseState = PurchaseState.Marketplace;
                return;
            }

            purchaseState = PurchaseState.NotLoggedIn;
        }

        public void Update()
        {
            // Nothing advances while any guide screen is shown, so each waiting state is checked
            // only after the sign-in, message box or store has closed.
            if (this.game.Components.Count <= 0 || Guide.IsVisible)
                return;

            switch (purchaseState)
            {
                case PurchaseState.NotLoggedIn:
                    SignedInGamer gamer = Gamer.SignedInGamers[game.PlayerIndex];
                    if (gamer == null)
                    {
                        // No profile in this slot: open sign-in for a single pane, online profiles
                        // only, and wait for it.
                        Guide.ShowSignIn(1, true);
                        purchaseState = PurchaseState.WaitingForLoggedIn;
                        break;
                    }

                    if (gamer.Privileges.AllowPurchaseContent)
                    {
                        purchaseState = PurchaseState.Marketplace;
                        break;
                    }

                    // Signed in but without the purchase privilege: ask whether to switch
                    // profiles. Button 0 is the switch option, which WaitingForGuestDialog acts
                    // on.
                    List<string> buttons = new List<string>();
                    buttons.Add("Sign in with another profile");
                    buttons.Add("Go back");
                    result = Guide.BeginShowMessageBox(game.PlayerIndex,
                                                       "Inferno",
                                                       "The current profile cannot purchase items from the marketplace. Would you like to sign in with another profile?",
                                                       buttons,
                                                       0,
                                                       MessageBoxIcon.None,
                                                       null,
                                                       null);
                    purchaseState = PurchaseState.WaitingForGuestDialog;
                    break;

                case PurchaseState.WaitingForGuestDialog:
                    if (result == null || !result.IsCompleted)
                        break;

                    // A null result, from cancelling the box, and button 1 both end the flow.
                    int? res = Guide.EndShowMessageBox(result);
                    result = null;
                    if (res == 0)
                    {
                        Guide.ShowSignIn(1, true);
                        purchaseState = PurchaseState.WaitingForLoggedIn;
                    }
                    else
                    {
                        purchaseState = PurchaseState.None;
                    }
                    break;

                case PurchaseState.WaitingForLoggedIn:
                    SignedInGamer gamer2 = Gamer.SignedInGamers[game.PlayerIndex];
                    if (gamer2 == null)
                    {
                        // Sign-in was abandoned, so the flow ends without a store visit.
                        purchaseState = PurchaseState.None;
                        break;
                    }
                    if (!gamer2.Privileges.AllowPurchaseContent)
                    {
                        purchaseState = PurchaseState.NotLoggedIn; // Pretend we're not logged in again - this will start another dialog
                        break;
                    }
                    purchaseState = PurchaseState.Marketplace;
                    break;

                case PurchaseState.Marketplace:
                    Guide.ShowMarketplace(game.PlayerIndex);
                    purchaseState = PurchaseState.WaitingForMarketplace;
                    break;

                case PurchaseState.WaitingForMarketplace:
                    // Reached on the next Update that gets past the guard at the top; the flow is
                    // then over, whatever the outcome.
                    purchaseState = PurchaseState.None; // To set InProgress to false again
                    break;

                default:
                    break;
            }
        }
    }
}
