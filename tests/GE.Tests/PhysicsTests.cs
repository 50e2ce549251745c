/*
 * Tests the physics singleton's collision queries on hand-placed shapes. Shapes are made through
 * the physics so they are registered, then moved by setting their fields. One shape is then
 * checked against the registered ones, with -1 passed as the group mask when any group may match.
 * A result gives the side of the checked shape that was hit and the overlap vector pushing it out.
 * Expected overlaps count shared edge pixels inclusively, so each is one more than the difference
 * of the edge coordinates.
 */
using System;
using GE.Physics;
using GE.Physics.Shapes;
using GE.World.Entities;
using Microsoft.Xna.Framework;
using Xunit;

namespace GE.Tests
{
    public class PhysicsTests
    {
        private static GE.Physics.Physics P { get { return GE.Physics.Physics.Instance; } }

        /// <summary>
        /// Resets the shared physics on the game thread, then runs the test body there.
        /// </summary>
        private static void run(Action body)
        {
            GameThread.run(() => { P.reset(); body(); });
        }

        /// <summary>
        /// The center is zero, so the given position is the top-left corner of the box.
        /// </summary>
        private static DynamicShapeRectangle box(int w, int h, float x, float y)
        {
            DynamicShapeRectangle shape = P.createDynamicRectangle(w, h, Vector2.Zero, null);
            shape._v2position = new Vector2(x, y);
            return shape;
        }

        [Fact]
        public void landingAndWalkingIntoBoxesGiveSideAndPushOut()
        {
            run(() =>
            {
                // Ground spans x 0..100 and y 100..120. The hero at y 85 reaches y 105, five units
                // in, which gives an overlap of 6 upward on its bottom side.
                P.createStaticRectangle(100, 20, Vector2.Zero, new Vector2(0, 100), 0, null);
                DynamicShapeRectangle hero = box(20, 20, 40, 85);
                CollisionResult res = P.checkFirstRegisteredCollisionEx(hero, -1);
                Assert.Equal(eCollisionSide.eBottom, res.Side);
                Assert.Equal(new Vector2(0, -6), res.Overlap);

                P.reset();
                // The wall spans x 100..120. A hero from x 83 to 103 overlaps it by 4 and is
                // pushed left. From x 117 to 137 it overlaps 117..120, also 4, and is pushed
                // right.
                P.createStaticRectangle(20, 100, Vector2.Zero, new Vector2(100, 0), 0, null);
                hero = box(20, 20, 83, 40);
                res = P.checkFirstRegisteredCollisionEx(hero, -1);
                Assert.Equal(eCollisionSide.eRight, res.Side);
                Assert.Equal(new Vector2(-4, 0), res.Overlap);

                hero._v2position = new Vector2(117, 40);
                res = P.checkFirstRegisteredCollisionEx(hero, -1);
                Assert.Equal(eCollisionSide.eLeft, res.Side);
                Assert.Equal(new Vector2(4, 0), res.Overlap);

                hero._v2position = new Vector2(200, 40);
                Assert.Null(P.checkFirstRegisteredCollisionEx(hero, -1));
            });
        }

        [Fact]
        public void circlesGiveTheOverlapOfTheSquareAroundThem()
        {
            run(() =>
            {
                // The circle of radius 10 at (50, 50) is measured as the square from 40 to 60. The
                // hero spans y 25..45, so the overlap is 40..45, six units.
                Shape ball = P.createCircle(10, null);
                ball._v2position = new Vector2(50, 50);
                ball._iGroup = (int)ePhysicGroup.ePhysicEnemy;
                DynamicShapeRectangle hero = box(20, 20, 40, 25);
                hero._iGroup = (int)ePhysicGroup.ePhysicPlayer;
                CollisionResult res = P.checkFirstRegisteredCollisionEx(hero, -1);
                Assert.Equal(eCollisionSide.eBottom, res.Side);
                Assert.Equal(new Vector2(0, -6), res.Overlap);

                // Checked from the circle, the same contact is on its top and the push points
                // down, with either query.
                res = P.checkRegisteredCollisionEx(ball);
                Assert.Equal(eCollisionSide.eTop, res.Side);
                Assert.Equal(new Vector2(0, 6), res.Overlap);
                Assert.Equal(new Vector2(0, 6), P.checkAllRegisteredCollisionEx(ball, (int)ePhysicGroup.ePhysicPlayer).Overlap);
            });
        }

        [Fact]
        public void shapeOutsideGroupMaskIsNotReturned()
        {
            run(() =>
            {
                StaticShapeRectangle ground = P.createStaticRectangle(100, 20, Vector2.Zero, new Vector2(0, 100), 0, null);
                ground._iGroup = (int)ePhysicGroup.ePhysicPlatform;
                DynamicShapeRectangle hero = box(20, 20, 40, 85);
                // The mask is matched against the ground's group: Enemy alone misses the Platform
                // ground, and adding Platform finds it.
                Assert.Null(P.checkFirstRegisteredCollisionEx(hero, (int)ePhysicGroup.ePhysicEnemy));
                Assert.NotNull(P.checkFirstRegisteredCollisionEx(hero, (int)(ePhysicGroup.ePhysicEnemy | ePhysicGroup.ePhysicPlatform)));
            });
        }

        [Fact]
        public void rotatedBoxTurnsAboutItsCenter()
        {
            run(() =>
            {
                // The box spans x 30..40 and y -2..2. The bar is 4 wide and 100 tall with its
                // center at (2, 50), and misses the box upright. A quarter turn about that center
                // lays it 100 wide and 4 tall, across the box.
                P.createStaticRectangle(10, 4, Vector2.Zero, new Vector2(30, -2), 0, null);
                DynamicShapeRectangle bar = P.createDynamicRectangle(4, 100, new Vector2(2, 50), null);
                Assert.Null(P.checkFirstRegisteredCollisionEx(bar, -1));
                bar._fOrientation = MathHelper.PiOver2;
                Assert.NotNull(P.checkFirstRegisteredCollisionEx(bar, -1));
            });
        }

        [Fact]
        public void cornersStartAtPositionLessCenterInOrderAndAreNewEachCall()
        {
            run(() =>
            {
                DynamicShapeRectangle hero = P.createDynamicRectangle(30, 37, new Vector2(-3, 0), null);
                hero._v2position = new Vector2(100, 200);
                Vector2[] corners = hero.getOrientedBoundingBox();
                // Corners start at position minus center, (100, 200) - (-3, 0) = (103, 200), then
                // go right by the width, down by the height and back left.
                Assert.Equal(new[] { new Vector2(103, 200), new Vector2(133, 200), new Vector2(133, 237), new Vector2(103, 237) }, corners);
                // A later call must still return the first corner unchanged, so the returned array
                // is not tied to the shape.
                corners[0] -= new Vector2(50, 50);
                Assert.Equal(new Vector2(103, 200), hero.getOrientedBoundingBox()[0]);

                StaticShapeRectangle wall = P.createStaticRectangle(10, 20, new Vector2(5, 0), new Vector2(50, 60), 0, null);
                corners = wall.getOrientedBoundingBox();
                Assert.Equal(new[] { new Vector2(45, 60), new Vector2(55, 60), new Vector2(55, 80), new Vector2(45, 80) }, corners);
                corners[0] -= new Vector2(50, 50);
                Assert.Equal(new Vector2(45, 60), wall.getOrientedBoundingBox()[0]);
            });
        }

        [Fact]
        public void triggerOutsideListMeetsShapeWithIdZero()
        {
            run(() =>
            {
                DynamicShapeRectangle hero = box(30, 37, 10, 10);
                hero._iGroup = (int)ePhysicGroup.ePhysicPlayer;
                // The trigger is built with new rather than through the physics, so it is in no
                // list. The hero, the first shape after reset, has Id 0, and the query from the
                // trigger must still find it.
                StaticShapeRectangle trigger = new StaticShapeRectangle(100, 100, Vector2.Zero, Vector2.Zero, 0, null);
                Assert.Equal(0, hero.Id);
                Assert.NotNull(P.checkFirstRegisteredCollisionEx(trigger, (int)ePhysicGroup.ePhysicPlayer));
            });
        }

        [Fact]
        public void resizeGivesSizeZeroShapeItsBox()
        {
            run(() =>
            {
                P.createStaticRectangle(10, 10, Vector2.Zero, new Vector2(15, 15), 0, null);
                // A 0 by 0 box at the origin meets nothing. After resizing to 20 by 20, its third
                // corner is (20, 20), and it overlaps the box spanning 15..25.
                DynamicShapeRectangle napalm = box(0, 0, 0, 0);
                Assert.Null(P.checkFirstRegisteredCollisionEx(napalm, -1));
                napalm.resize(20, 20);
                Assert.Equal(new Vector2(20, 20), napalm.getOrientedBoundingBox()[2]);
                Assert.NotNull(P.checkFirstRegisteredCollisionEx(napalm, -1));
            });
        }
    }
}
