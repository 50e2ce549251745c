/*
 * Drives the menu windows through the shared input and GUI singletons on the game thread. Each
 * test resets to a fresh main menu, queues pressed actions, lets one GUI update consume them, and
 * then checks which window is on top and which button is selected. reset must run first in each
 * test body, or windows and messages left by an earlier test would receive the input.
 */
using GE.Gui;
using GE.Input;
using GE.Message;
using GE.Visualisation;
using Microsoft.Xna.Framework;
using Xunit;

namespace GE.Tests
{
    public class GuiTests
    {
        /// <summary>
        /// Hides every window and pops any pending Gui message before showing the new menu, so
        /// stale input cannot reach it. The mode is set to Gui because the tests feed menu actions.
        /// </summary>
        private static WMainMenu reset()
        {
            GE.Gui.Gui.Instance.hideAllWindows();
            foreach (Message.Message msg in MessageSystem.Instance.getList(MessageReceiver.Gui))
                MessageSystem.Instance.popMessage(msg.Index);
            GE.Input.Input.Instance.Mode = InputMode.Gui;
            WMainMenu menu = new WMainMenu();
            menu.show();
            return menu;
        }

        /// <summary>
        /// Each action is sent as a press of value 1.0 for player one. All of them are queued
        /// before the single update, so they are handled together in one pass.
        /// </summary>
        private static void press(params GameAction[] actions)
        {
            foreach (GameAction action in actions)
                GE.Input.Input.Instance.sendInputAction(action, PlayerIndex.One, 1.0f, 0.0f);
            GE.Gui.Gui.Instance.update();
        }

        /// <summary>
        /// Identifies the selection by the name of its click handler rather than by the button
        /// object.
        /// </summary>
        private static string selected(Window window)
        {
            return window.SelectedButton.OnClick.Name;
        }

        [Fact]
        public void navigationMovesSelectionAlongLinksAndIgnoresOtherInput()
        {
            GameThread.run(() =>
            {
                WMainMenu menu = reset();
                Assert.Equal("onClickPlay", selected(menu));
                press(GameAction.Down);
                Assert.Equal("onClickCredit", selected(menu));
                // No link below Credit, none to the sides: the selection stays.
                press(GameAction.Down, GameAction.Left, GameAction.Right);
                Assert.Equal("onClickCredit", selected(menu));
                // A release and a non-menu action do nothing.
                GE.Input.Input.Instance.sendInputAction(GameAction.Up, PlayerIndex.One, 0.0f, 0.0f);
                press(GameAction.Jump);
                Assert.Equal("onClickCredit", selected(menu));
                // After that update, neither the release nor Jump has left a message waiting for
                // the GUI.
                Assert.Empty(MessageSystem.Instance.getList(MessageReceiver.Gui));
                press(GameAction.Up);
                Assert.Equal("onClickPlay", selected(menu));
            });
        }

        [Fact]
        public void validateOnPlayOpensStageSelectAndCancelReturnsToMenu()
        {
            GameThread.run(() =>
            {
                WMainMenu menu = reset();
                press(GameAction.Validate);
                WSelectStage stages = Assert.IsType<WSelectStage>(GE.Gui.Gui.Instance.TopWindow);
                Assert.Equal("onClickBombMan", selected(stages));
                // Events of one update go to the window on top at that moment.
                press(GameAction.Down, GameAction.Cancel, GameAction.Cancel);
                // Down moved the stage selection before the two cancels, and both cancels reached
                // the stage window. The menu was not on top during that update, so it keeps Play
                // selected.
                Assert.Equal("onClickCutMan", selected(stages));
                Assert.Same(menu, GE.Gui.Gui.Instance.TopWindow);
                Assert.Equal("onClickPlay", selected(menu));
            });
        }

        [Fact]
        public void creditsCloseByBackOrCancel()
        {
            GameThread.run(() =>
            {
                WMainMenu menu = reset();
                // Within one update, the move to Credit is handled before Validate, so Validate
                // opens the credits.
                press(GameAction.Down, GameAction.Validate);
                Window credits = Assert.IsType<WCreditWindow>(GE.Gui.Gui.Instance.TopWindow);
                Assert.Equal("onClickBack", selected(credits));
                press(GameAction.Validate);
                Assert.Same(menu, GE.Gui.Gui.Instance.TopWindow);
                // After the credits close, the menu still has Credit selected, so Validate opens
                // them again.
                press(GameAction.Validate);
                Assert.IsType<WCreditWindow>(GE.Gui.Gui.Instance.TopWindow);
                press(GameAction.Cancel);
                Assert.Same(menu, GE.Gui.Gui.Instance.TopWindow);
            });
        }

        [Fact]
        public void renderDrawsShownWindowsAndHideAllLeavesNoTarget()
        {
            GameThread.run(() =>
            {
                reset();
                press(GameAction.Down, GameAction.Validate);
                // Drawing needs an open sprite batch, so the GUI render call is wrapped in Begin
                // and End on the shared batch.
                Visu.Instance.SpriteBatch.Begin();
                GE.Gui.Gui.Instance.render();
                Visu.Instance.SpriteBatch.End();
                GE.Gui.Gui.Instance.hideAllWindows();
                Assert.Null(GE.Gui.Gui.Instance.TopWindow);
                // With no window shown, Validate has no target and yields no GUI message.
                press(GameAction.Validate);
                Assert.Empty(MessageSystem.Instance.getList(MessageReceiver.Gui));
            });
        }
    }
}
