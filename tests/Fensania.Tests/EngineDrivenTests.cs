/*
 * Checks input triggers, the path animator, the block-to-world mapping and the camera-relative
 * arrow keys against time measured in frames. Each test owns a GameRun whose Step advances one
 * frame of 1/60 s and whose Seconds advances a span. Triggers are polled once after each Step, as
 * a game loop would read them, so a count of frames stands for elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fensania.Models;
using LanroRex.Unity.Animation;
using LanroRex.Unity.Input;
using UnityEngine;
using Xunit;

namespace Fensania.Tests
{
    // Rules that run on the engine stand-in's frames, input and transforms, in the main scene.
    public class EngineDrivenTests
    {
        [Fact]
        public void AHeldKeyTriggersAtTheSpeedsRepeatRateAndAReleaseRestartsIt()
        {
            using GameRun run = new GameRun();
            run.Seconds(0.5f);
            // At speed 4 the trigger fires on the frame the key goes down, then once every 1/4 s
            // while it stays held.
            InputTrigger trigger = new InputTrigger(4f);
            List<int> frames = new List<int>();
            Input.PressKey(KeyCode.D);
            for (int frame = 0; frame < 40; frame++)
            {
                run.Step();
                if (trigger.IsTriggered("MovePieceHorizontal", 1))
                {
                    frames.Add(frame);
                }
            }
            // Speed 4: one at once, then one each quarter second (15 frames of 1/60 s).
            Assert.Equal(3, frames.Count);
            Assert.Equal(0, frames[0]);
            // Allows one frame of slack, since 15 steps of 1/60 s summed in floats may fall just
            // short of a quarter second.
            Assert.InRange(frames[1] - frames[0], 15, 16);
            Assert.InRange(frames[2] - frames[1], 15, 16);
            // The held D answers only direction 1, not -1.
            Assert.False(trigger.IsTriggered("MovePieceHorizontal", -1));

            // Releasing resets the repeat, so the next press fires on its first frame instead of
            // waiting out the quarter second.
            Input.ReleaseKey(KeyCode.D);
            Assert.False(trigger.IsTriggered("MovePieceHorizontal", 1));
            Input.PressKey(KeyCode.D);
            run.Step();
            Assert.True(trigger.IsTriggered("MovePieceHorizontal", 1));
            // At speed 10 the gap is 1/10 s, six frames, so the next trigger comes after 6 or 7
            // steps.
            trigger.Speed = 10f;
            // First returns how many steps were taken before the trigger fired, stepping once per
            // candidate.
            int next = Enumerable.Range(1, 20).First(frame =>
            {
                run.Step();
                return trigger.IsTriggered("MovePieceHorizontal", 1);
            });
            Assert.InRange(next, 6, 7);
        }

        [Fact]
        public void ASecondClickWithinTheIntervalIsADoubleClickASlowerOneStartsTheIntervalOver()
        {
            using GameRun run = new GameRun();
            // 0.33 s is about 20 frames.
            DoubleClickTrigger trigger = new DoubleClickTrigger(0.33f);
            // Presses and polls in the same frame, then releases and lets framesAfter frames pass
            // before the next click.
            bool Click(int framesAfter)
            {
                Input.PressKey(KeyCode.Mouse0);
                bool triggered = trigger.IsTriggered(0);
                Input.ReleaseKey(KeyCode.Mouse0);
                run.Step(framesAfter);
                return triggered;
            }
            // Traced: the first click is single; 10 frames (0.17 s) later comes a double; the
            // click after a double starts anew; 30 frames (0.5 s) exceed 0.33 s, so the next click
            // is single again; 10 frames after that comes a double.
            Assert.Equal(new[] { false, true, false, false, true }, new[] { Click(10), Click(10), Click(30), Click(10), Click(1) });
            // With the button up no double click is reported.
            Assert.False(trigger.IsTriggered(0));
        }

        [Fact]
        public void APathAnimatorMovesAtItsSpeedThroughItsWaypointsAndARelocationShiftsOrStopsIt()
        {
            using GameRun run = new GameRun();
            PathAnimator animator = new GameObject("Mover").AddComponent<PathAnimator>();
            // 6 units per second is 0.1 unit per frame, so 10 steps move it 1 unit from the
            // origin.
            animator.speedUnitsPerSecond = 6f;
            List<string> log = new List<string>();
            string At(Vector3 v) => v.x + " " + v.y + " " + v.z;
            animator.WaypointSet += (sender, e) => log.Add("set " + At(e.Waypoint));
            animator.WaypointReached += (sender, e) => log.Add("reached " + At(e.Waypoint));
            animator.Ended += (sender, e) => log.Add("ended");
            animator.Animate(new[] { new Vector3(3, 0, 0), new Vector3(3, 3, 0) });
            run.Step(10);
            Assert.Equal(new Vector3(1, 0, 0), animator.transform.position);
            Assert.Equal(new[] { "set 3 0 0" }, log);
            // 31 frames cover 3.1 units, past the first waypoint at 3, so that one is reached and
            // the second is set.
            run.Step(21);
            Assert.Equal(new[] { "set 3 0 0", "reached 3 0 0", "set 3 3 0" }, log);
            // 62 frames cover 6.2 units, more than the 6-unit path, so the animation ends.
            run.Step(31);
            Assert.Equal(new[] { "reached 3 3 0", "ended" }, log.Skip(3));
            Assert.False(animator.IsAnimating);

            // Relocating on the way shifts the object and what is left of its path so that the path ends there.
            log.Clear();
            animator.Animate(new[] { new Vector3(6, 3, 0), new Vector3(6, 6, 0) });
            run.Step(10);
            // The path ends at (6,6,0); moving that end to (6,6,2) shifts everything by (0,0,2),
            // taking the object from (4,3,0) to (4,3,2).
            animator.RelocateContinueAnimation(new Vector3(6, 6, 2));
            Assert.Equal(new Vector3(4, 3, 2), animator.transform.position);
            run.Step(5);
            // Five more frames add 0.5 unit along x.
            Assert.Equal(new Vector3(4.5f, 3, 2), animator.transform.position);
            run.Step(60);
            // The reached waypoints carry the same shift in z.
            Assert.Equal(new[] { "reached 6 3 2", "reached 6 6 2", "ended" }, log.Where(line => !line.StartsWith("set")));
            animator.Animate(new[] { new Vector3(0, 0, 0) });
            run.Step(5);
            // Relocate, unlike RelocateContinueAnimation, stops the animation and leaves the
            // object where it was put.
            animator.Relocate(new Vector3(7, 7, 7));
            run.Step(5);
            Assert.False(animator.IsAnimating);
            Assert.Equal(new Vector3(7, 7, 7), animator.transform.position);
        }

        [Fact]
        public void BlockStackLocationsMapToColLevelRowTimesTheScaleAndTheHeroStandsHalfABlockLower()
        {
            using GameRun run = new GameRun();
            run.State.blockScale = 2f;
            BlockStackLocation location = new BlockStackLocation(2, 3, 4);
            // With scale 2, col 3, level 4 and row 2 give x = 3*2 = 6, y = 4*2 = 8 and z = 2*2 =
            // 4.
            Assert.Equal(new Vector3(6, 8, 4), run.State.BlockStackLocationToGlobal(location));
            // With the flag set, y drops by half a block: 8 - 1 = 7.
            Assert.Equal(new Vector3(6, 7, 4), run.State.BlockStackLocationToGlobal(location, true));
        }

        [Fact]
        public void AtEveryCameraAngleTheArrowKeysFollowTheViewAndTheHeroFacingUndoesTheirMapping()
        {
            using GameRun run = new GameRun();
            run.NewGame();
            (KeyCode Key, bool Forward)[] keys = { (KeyCode.RightArrow, true), (KeyCode.DownArrow, true), (KeyCode.LeftArrow, false), (KeyCode.UpArrow, false) };
            List<string> rightMoves = new List<string>();
            // Four quarter turns of the camera, with every arrow tried at each angle.
            for (int turn = 0; turn < 4; turn++)
            {
                foreach ((KeyCode key, bool forward) in keys)
                {
                    run.Controller.GeneratePiece(PieceKind.OneBlock);
                    BlockStackLocation start = run.Controller.BlockStack.Piece.Blocks.Single().Location;
                    // Moves the new one-block piece to row 3, col 3, so each arrow has room.
                    run.Controller.MovePiece(new BlockStackVector(3 - start.Row, 3 - start.Col, 0));
                    start = run.Controller.BlockStack.Piece.Blocks.Single().Location;
                    run.Key(key);
                    BlockStackLocation end = run.Controller.BlockStack.Piece.Blocks.Single().Location;
                    BlockStackVector moved = new BlockStackVector(end.Row - start.Row, end.Col - start.Col, 0);
                    // Each arrow moves the piece exactly one place along a row or a col.
                    Assert.Equal(1, Math.Abs(moved.RowTranslation) + Math.Abs(moved.ColTranslation));
                    // Right and down make the hero face forward at every angle; left and up do
                    // not.
                    Assert.Equal(forward, run.State.DoesFensaniaFaceForwardForMoveVector(moved));
                    if (key == KeyCode.RightArrow)
                    {
                        rightMoves.Add(moved.RowTranslation + "," + moved.ColTranslation);
                    }
                }
                run.State.SetupCameraRotation(1, 180, 0, true);
                // After 0.6 s the quarter turn has finished and the offset has grown by 90.
                run.Seconds(0.6f);
                Assert.Equal(90f * (turn + 1), run.State.CurrentCameraAngleOffset, 3);
            }
            // The right arrow moved in a different direction at each of the four angles.
            Assert.Equal(4, rightMoves.Distinct().Count());
        }
    }
}
