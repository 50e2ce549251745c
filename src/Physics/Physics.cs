using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GE.Physics.Shapes;

namespace GE.Physics
{
    internal class Physics
    {
        // récupère l'instance du singleton
        public static Physics Instance
        {
            get
            {
                return m_instance;
            }
        }

        /// <summary>
        /// constructeur du système physique
        /// </summary>
        private Physics()
        {
            m_listOfShape = new List<Shape>();
            m_idShapeForCheckAllCollision = -1;
        }

        /// <summary>
        /// reset le moteur physique
        /// </summary>
        public void reset()
        {
            m_listOfShape.Clear();
            m_idShapeForCheckAllCollision = -1;
        }

        /// <summary>
        /// créé un rectangle dynamique
        /// </summary>
        /// <param name="width">la largeur du rectangle</param>
        /// <param name="height">la hauteur du rectangle</param>
        /// <param name="rotationCenter">le point de rotation du rectangle</param>
        /// <returns>le rectangle physique dynamique</returns>
        public DynamicShapeRectangle createDynamicRectangle(int width, int height, Vector2 rotationCenter, GE.World.Entities.WorldEntity refToOwner)
        {
            // The Id is the list index at creation. It stays unique only as long as shapes are
            // added and never removed; reset() clears the list, so Ids start again at 0.
            DynamicShapeRectangle newDynamicRectangle = new DynamicShapeRectangle(m_listOfShape.Count, width, height, rotationCenter, refToOwner);
            // Only dynamic rectangles enable collision here. Static rectangles and circles keep
            // whatever default their constructors set.
            newDynamicRectangle._bCollisionEnable = true;
            // The bounding box is computed before the shape is added, so it is ready for the first
            // collision query.
            newDynamicRectangle.computeBoundingBox();
            m_listOfShape.Add(newDynamicRectangle);
            return newDynamicRectangle;
        }

        /// <summary>
        /// créé un rectangle statique
        /// </summary>
        /// <param name="width">la largeur du rectangle</param>
        /// <param name="height">la hauteur du rectangle</param>
        /// <param name="rotationCenter">le point de rotation du rectangle</param>
        /// <param name="orientation">l'angle de rotation du rectangle</param>
        /// <param name="position">la position du rectangle</param>
        /// <returns>le rectangle physique statique</returns>
        public StaticShapeRectangle createStaticRectangle(int width, int height, Vector2 rotationCenter, Vector2 position, float orientation, GE.World.Entities.WorldEntity owner)
        {
            StaticShapeRectangle rect = new StaticShapeRectangle(m_listOfShape.Count, width, height, rotationCenter, position, orientation, owner);
            m_listOfShape.Add(rect);
            return rect;
        }


        /// <summary>
        /// créé un cercle physique
        /// </summary>
        /// <param name="radius">le rayon du cercle</param>
        /// <returns>le cercle physique</returns>
        public Shape createCircle(int radius, GE.World.Entities.WorldEntity refToOwner)
        {
            ShapeCircle circle = new ShapeCircle(m_listOfShape.Count); 

            circle._typeOfShape = eTypeShape.eCircleShape;
            circle._refToOwner = refToOwner;
            circle.m_radius = radius;
            m_listOfShape.Add(circle);
            return circle;
        }

        /// <summary>
        /// ajoute une shape au liste des shapeslocig
        /// </summary>
        /// <param name="newShape">la nouvelle shape</param>
        public void addShape(Shape newShape)
        {
            m_listOfShape.Add(newShape);
        }

        /// <summary>
        /// vérifie la collision ac toutes les shapes non enregistrées
        /// </summary>
        /// <param name="s">la shape à vérifier</param>
        /// <returns>la caler mobil a utilisé / null si pas de collision</returns>
        public GE.World.Entities.WorldEntity checkUnregisteredCollision(Shape s, int group = -1)
        {
            Shape shape = null;

            if (group == -1)
                shape = checkCollisionWithUnregisteredShape(s);
            else
                shape = checkCollisionWithUnregisteredShape(s, group);

            if (shape == null)
                return null;

            return shape._refToOwner;
        }

        /// <summary>
        /// vérifie la collision ac toutes les shapes non enregistrées
        /// </summary>
        /// <param name="s">la shape à vérifier</param>
        /// <returns>la caler mobil a utilisé / null si pas de collision</returns>
        public GE.World.Entities.WorldEntity checkRegisteredCollision(Shape entity)
        {
            Shape shape = checkCollisionWithRegisteredShape(entity);

            if (shape == null)
                return null;
            else
                return shape._refToOwner;
        }

        /// <summary>
        /// vérifie la collision ac toutes les shapes non enregistrées
        /// </summary>
        /// <param name="s">la caler mobil a utilisé</param>
        /// <returns>les infosde collision</returns>
        public CollisionResult checkRegisteredCollisionEx(Shape entity)
        {
            Shape shape = checkCollisionWithRegisteredShape(entity);

            if (shape == null)
                return null;
            else
            {
                Vector2 overlap = Vector2.Zero;
                eCollisionSide colSide = eCollisionSide.eNone;
                getCollisionOverlap(shape, entity, ref overlap, ref colSide);
                return new CollisionResult(shape._refToOwner, overlap, colSide);
            }
        }

        /// <summary>
        /// vérifie la collision ac toutes les shapes non enregistrées
        /// </summary>
        /// <param name="s">la caler mobil a utilisé</param>
        /// <returns>les infosde collision</returns>
        public CollisionResult checkAllRegisteredCollisionEx(Shape s, int group)
        {
            CollisionResult result = new CollisionResult(null, Vector2.Zero, eCollisionSide.eNone);

            bool bOk = false;

            // Unlike the "first" variants, this scans every enabled shape in the group, and it
            // adds up the single-axis overlap of each hit. Owner and side are left as null and
            // eNone. It returns null only when nothing was hit.
            foreach (Shape shape in m_listOfShape)
            {
                // Group is a bit mask: the shape matches if it shares any bit with it. A group of
                // 0 therefore never matches.
                if ((s.Id != shape.Id) && (shape._bCollisionEnable) && ((shape._iGroup & group) != 0))
                {
                    bool bCheckCollision = false;

                    if (s._typeOfShape == eTypeShape.eRectangleShape)
                    {
                        if( shape._typeOfShape == eTypeShape.eRectangleShape )
                            bCheckCollision = checkCollisionBetweenRectangle((ShapeRectangle)s, (ShapeRectangle)shape);
                        else
                            bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)s, (ShapeCircle)shape);
                    }
                    else
                    {
                        if (shape._typeOfShape == eTypeShape.eRectangleShape) 
                            bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)shape, (ShapeCircle)s);
                        else
                            bCheckCollision = checkCollisionBetweenCircles((ShapeCircle)shape, (ShapeCircle)s);
                    }

                    if (bCheckCollision)
                    {
                        Vector2 overlap = Vector2.Zero;
                        eCollisionSide colSide = eCollisionSide.eNone;
                        getCollisionOverlap(shape, s, ref overlap, ref colSide);
                        result.Overlap += overlap;
                        bOk = true;
                    }
                }
            }

            if (bOk)
                return result;
            return null;
        }

        /// <summary>
        /// vérifie la collision ac toutes les shapes non enregistrées
        /// </summary>
        /// <param name="s">la caler mobil a utilisé/null si pas de collision</param>
        /// <returns>les infosde collision</returns>
        public CollisionResult checkFirstRegisteredCollisionEx(Shape entity, int group)
        {
            Shape shape = checkCollisionWithRegisteredShape(entity, group);

            if (shape == null)
                return null;
            else
            {
                Vector2 overlap = Vector2.Zero;
                eCollisionSide colSide = eCollisionSide.eNone;
                getCollisionOverlap(shape, entity, ref overlap, ref colSide);
                return new CollisionResult(shape._refToOwner, overlap, colSide);
            }
        }

        /// <summary>
        /// vérifie la collision entre deux rectangles
        /// </summary>
        /// <param name="s1">la première shape à vérifier</param>
        /// <param name="s2">la seconde shape à vérifier</param>
        /// <returns>True si il y a collision</returns>
        public bool collision(ShapeRectangle s1, ShapeRectangle s2)
        {
            return checkCollisionBetweenRectangle(s1,s2);
        }

        /// <summary>
        /// vérifie la collision entre toutes les shapes rectangle
        /// </summary>
        /// <param name="entity">la shape à vérifier</param>
        /// <returns>la shpare avec laquel il y a collision / null si pas de collision</returns>
        public Shape checkAllCollision(Shape entity)
        {
            // gère aussi le cas d'initialisation à -1  donc doit être gardé
            m_idShapeForCheckAllCollision++;

            // Shapes added between calls are picked up, because Count is read on every pass.
            // reset() also puts the cursor back to the start.
            while (m_idShapeForCheckAllCollision < m_listOfShape.Count)
            {
                Shape current = m_listOfShape[m_idShapeForCheckAllCollision];
                // Skips the entity itself by reference. The registered checks skip it by Id
                // instead.
                if ((entity == current) || (current._bCollisionEnable == false))
                {
                    m_idShapeForCheckAllCollision++;
                    // on passe à l'itération suivante
                    continue;
                }

                bool bCheckCollision = false;

                if (entity._typeOfShape == eTypeShape.eRectangleShape)
                {
                    if (current._typeOfShape == eTypeShape.eRectangleShape)
                    {
                        bCheckCollision = checkCollisionBetweenRectangle((ShapeRectangle)entity, (ShapeRectangle)current);

                        if (bCheckCollision)
                            return current;
                    }
                    else
                    {
                        bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)entity, (ShapeCircle)current);

                        if (bCheckCollision)
                            return current;
                    }
                }
                else
                {
                    if (current._typeOfShape == eTypeShape.eRectangleShape)
                    {
                        bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)current, (ShapeCircle)entity);

                        if (bCheckCollision)
                            return current;
                    }
                    else
                    {
                        bCheckCollision = checkCollisionBetweenCircles((ShapeCircle)current, (ShapeCircle)entity);

                        if (bCheckCollision)
                            return current;
                    }
                }
                m_idShapeForCheckAllCollision++;
            }

            m_idShapeForCheckAllCollision = -1;

            return null;
        }

        /// <summary>
        /// récupère l'overlap lorsqu'il y a collision
        /// </summary>
        /// <param name="staticShape">la shape fixe</param>
        /// <param name="dynamicShape">la shape dynamique</param>
        /// <param name="overlap">la valeur de l'overlap</param>
        /// <param name="side">le côté de la collision</param>
        public void getCollisionOverlap(Shape staticShape, Shape dynamicShape, ref Vector2 overlap, ref eCollisionSide side)
        {
            Vector2[] staticShapeBoundingBox = getBoundingBox(staticShape);
            Vector2[] dynamicShapeBoundingBox = getBoundingBox(dynamicShape);

            // Left/right penetration: distance from the static box's first corner X to the dynamic
            // box's second corner X, and the reverse. The smaller magnitude picks the side to push
            // out of. This assumes the boxes are ordered so corners 0 and 1 differ in X and
            // corners 0 and 2 differ in Y.
            float penetrationLR = staticShapeBoundingBox[0].X - dynamicShapeBoundingBox[1].X;
            float penetrationRL = staticShapeBoundingBox[1].X - dynamicShapeBoundingBox[0].X;

            float penetrationTB = staticShapeBoundingBox[2].Y - dynamicShapeBoundingBox[0].Y;
            float penetrationBT = staticShapeBoundingBox[0].Y - dynamicShapeBoundingBox[2].Y;

            float penetrationX = 0.0f;
            eCollisionSide sideX = eCollisionSide.eNone;

            // The side with the smaller absolute penetration wins. Example: LR = -3 and RL = 20
            // gives penetrationX = -4 and side eRight. The extra unit pushes the dynamic shape one
            // pixel clear, so it doesn't stay touching on the next check.
            if (Math.Abs(penetrationLR) < Math.Abs(penetrationRL))
            {
                penetrationX = penetrationLR - 1.0f;
                sideX = eCollisionSide.eRight;
            }
            else
            {
                penetrationX = penetrationRL + 1.0f;
                sideX = eCollisionSide.eLeft;
            }

            float penetrationY = 0.0f;
            eCollisionSide sideY = eCollisionSide.eNone;

            // The vertical sides work the same way with the opposite sign rule. Example: TB = 2
            // and BT = -30 gives penetrationY = 3 and side eTop.
            if (Math.Abs(penetrationTB) < Math.Abs(penetrationBT))
            {
                penetrationY = penetrationTB + 1.0f;
                sideY = eCollisionSide.eTop;
            }
            else
            {
                penetrationY = penetrationBT - 1.0f;
                sideY = eCollisionSide.eBottom;
            }

            // Only one axis is returned: the one with the smaller correction. The other component
            // of overlap stays zero. On a tie, Y is chosen.
            if (Math.Abs(penetrationX) < Math.Abs(penetrationY))
            {
                overlap = Vector2.UnitX * penetrationX;
                side = sideX;
            }
            else
            {
                overlap = Vector2.UnitY * penetrationY;
                side = sideY;
            }
        }

        /// <summary>
        /// The corners of a rectangle, or of the square around a circle, in the same order: top
        /// left, top right, bottom right, bottom left.
        /// </summary>
        private Vector2[] getBoundingBox(Shape s)
        {
            if (s._typeOfShape == eTypeShape.eRectangleShape)
                return ((ShapeRectangle)s).getOrientedBoundingBox();
            float r = ((ShapeCircle)s).m_radius;
            return new Vector2[] { s._v2position + new Vector2(-r, -r), s._v2position + new Vector2(r, -r),
                s._v2position + new Vector2(r, r), s._v2position + new Vector2(-r, r) };
        }

        /// <summary>
        /// retourne la collision avec le premier entity
        /// </summary>
        /// <param name="s">l'entity</param>
        /// <returns>le premier entity touched / null si pas de collision</returns>
        private Shape checkCollisionWithRegisteredShape(Shape s, int group)
        {
            foreach( Shape shape in m_listOfShape )
            {
                if ( (s.Id != shape.Id) && (shape._bCollisionEnable) && ((shape._iGroup & group) != 0) )
                {
                    bool bCheckCollision = false;
                    if (s._typeOfShape == eTypeShape.eRectangleShape)
                    {
                        if( shape._typeOfShape == eTypeShape.eRectangleShape )
                            bCheckCollision = checkCollisionBetweenRectangle((ShapeRectangle)s, (ShapeRectangle)shape);
                        else
                            bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)s, (ShapeCircle)shape);
                    }
                    else
                    {
                        if (shape._typeOfShape == eTypeShape.eRectangleShape) 
                            bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)shape, (ShapeCircle)s);
                        else
                            bCheckCollision = checkCollisionBetweenCircles((ShapeCircle)shape, (ShapeCircle)s);
                    }

                    if( bCheckCollision )
                    {
                        return shape;
                    }
                }
            }

            return null;
        }

        private Shape checkCollisionWithRegisteredShape(Shape s)
        {
            foreach (Shape shape in m_listOfShape)
            {
                if ((s.Id != shape.Id) && (shape._bCollisionEnable))
                {
                    bool bCheckCollision = false;
                    if (s._typeOfShape == eTypeShape.eRectangleShape)
                    {
                        if (shape._typeOfShape == eTypeShape.eRectangleShape)
                            bCheckCollision = checkCollisionBetweenRectangle((ShapeRectangle)s, (ShapeRectangle)shape);
                        else
                            bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)s, (ShapeCircle)shape);
                    }
                    else
                    {
                        if (shape._typeOfShape == eTypeShape.eRectangleShape)
                            bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)shape, (ShapeCircle)s);
                        else
                            bCheckCollision = checkCollisionBetweenCircles((ShapeCircle)shape, (ShapeCircle)s);
                    }

                    if (bCheckCollision)
                    {
                        return shape;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// retourne la collision avec le premier entity
        /// </summary>
        /// <param name="s">l'entity</param>
        /// <returns>le premier entity touched / null si pas de collision</returns>
        private Shape checkCollisionWithUnregisteredShape(Shape s)
        {
            foreach (Shape shape in m_listOfShape)
            {
                if (shape._bCollisionEnable)
                {
                    bool bCheckCollision = false;
                    if (s._typeOfShape == eTypeShape.eRectangleShape)
                    {
                        if (shape._typeOfShape == eTypeShape.eRectangleShape)
                            bCheckCollision = checkCollisionBetweenRectangle((ShapeRectangle)s, (ShapeRectangle)shape);
                        else
                            bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)s, (ShapeCircle)shape);
                    }
                    else
                    {
                        if (shape._typeOfShape == eTypeShape.eRectangleShape)
                            bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)shape, (ShapeCircle)s);
                        else
                            bCheckCollision = checkCollisionBetweenCircles((ShapeCircle)shape, (ShapeCircle)s);
                    }

                    if (bCheckCollision)
                    {
                        return shape;
                    }
                }
            }

            return null;
        }

        private Shape checkCollisionWithUnregisteredShape(Shape s, int group)
        {
            foreach (Shape shape in m_listOfShape)
            {
                if ((shape._bCollisionEnable) && ((shape._iGroup & group) != 0))
                {
                    bool bCheckCollision = false;
                    if (s._typeOfShape == eTypeShape.eRectangleShape)
                    {
                        if (shape._typeOfShape == eTypeShape.eRectangleShape)
                            bCheckCollision = checkCollisionBetweenRectangle((ShapeRectangle)s, (ShapeRectangle)shape);
                        else
                            bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)s, (ShapeCircle)shape);
                    }
                    else
                    {
                        if (shape._typeOfShape == eTypeShape.eRectangleShape)
                            bCheckCollision = checkCollisionBetweenRectangleAndCircle((ShapeRectangle)shape, (ShapeCircle)s);
                        else
                            bCheckCollision = checkCollisionBetweenCircles((ShapeCircle)shape, (ShapeCircle)s);
                    }

                    if (bCheckCollision)
                    {
                        return shape;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// vérifie la collision entre deux rectangles 
        /// </summary>
        /// <param name="s1">la première shape à vérifier (normalement la statique)</param>
        /// <param name="s2">la seconde shape à vérifier (normalement la dynamique)</param>
        /// <returns>True si il y a collision, false dans le cas contraire</returns>
        private bool checkCollisionBetweenRectangle(ShapeRectangle entity1, ShapeRectangle entity2)
        {
            Vector2[] boundingBoxEntity1 = entity1.getOrientedBoundingBox();
            Vector2[] boundingBoxEntity2 = entity2.getOrientedBoundingBox();

            Vector2[] boundingBox = new Vector2[6];

            // on stocke les points des deux polygones dans le même tableau
            // permet de faciliter les calculs des axes de projection
            boundingBox[0] = boundingBoxEntity1[0];
            boundingBox[1] = boundingBoxEntity1[1];
            boundingBox[2] = boundingBoxEntity1[2];
            boundingBox[3] = boundingBoxEntity2[0];
            boundingBox[4] = boundingBoxEntity2[1];
            boundingBox[5] = boundingBoxEntity2[2];
            

            // Separating-axis test. Each box contributes corners 0,1,2, giving edges 0-1 and 1-2
            // for box 1 and 3-4 and 4-5 for box 2. i skips 2 so that the mixed edge 2-3 is never
            // used. This covers four axes in total, which is enough for two rectangles because
            // their other edges are parallel.
            for (int i = 0; i < 5; i++)
            {
                if (i == 2)
                    i++;
                int index1 = i;
                int index2 = i + 1;

                // projection sur des axes calculés à partir des aretes du rectangle
                Vector2 vector = boundingBox[index1] - boundingBox[index2];

                // construction de la projection perpendiculaire
                Vector2 projectionLine = new Vector2(-vector.Y, vector.X);
                projectionLine.Normalize();

                
                // calcul des minimas/maximas des seg entity 1
                float entity1Min = 0.0f;
                float entity1Max = 0.0f;
                polygonProjection(projectionLine, boundingBoxEntity1, ref entity1Min, ref entity1Max);

                // calcul des minimas/maximas des seg entity 2
                float entity2Min = 0.0f;
                float entity2Max = 0.0f;
                polygonProjection(projectionLine, boundingBoxEntity2, ref entity2Min, ref entity2Max);

                // vérifie l'overlap
                if (checkOverlap(entity1Max, entity1Min, entity2Max, entity2Min) == false)
                    return false;

            }
            
            // il y a overlap sur tous les axes => il y a collision
            return true;
        }

        private bool checkCollisionBetweenRectangleAndCircle(ShapeRectangle rectangle, ShapeCircle circle)
        {
            Vector2[] boundingBoxRect = rectangle.getOrientedBoundingBox();

            // First axis: the line between the two centres. It catches separation near a corner
            // that the edge normals miss. If the centres coincide, Normalize gives NaN, every
            // comparison is false, and the shapes count as overlapping.
            Vector2 axe = rectangle._v2position - circle._v2position;
            axe.Normalize();

            // calcul des minimas/maximas des seg entity 1
            float rectangleMin = 0.0f;
            float rectangleMax = 0.0f;
            polygonProjection(axe, boundingBoxRect, ref rectangleMin, ref rectangleMax);

            // calcul des minimas/maximas des seg entity 2
            float circleMin = 0.0f;
            float circleMax = 0.0f;
            circleProjection(axe, circle._v2position, circle.m_radius, ref circleMin, ref circleMax);

            // vérifie l'overlap
            if (checkOverlap(rectangleMax, rectangleMin, circleMax, circleMin) == false)
                return false;
            
            // Edges 0-1, 1-2 and 2-3 of the rectangle. This reads corner index 3, so the oriented
            // box must have at least four corners.
            for (int i = 0; i < 3; i++)
            {
                int index1 = i;
                int index2 = i + 1;

                // projection sur des axes calculés à partir des aretes du rectangle
                Vector2 vector = boundingBoxRect[index2] - boundingBoxRect[index1];

                // construction de la projection perpendiculaire
                Vector2 projectionLine = new Vector2(-vector.Y, vector.X);
                projectionLine.Normalize();

                // calcul des minimas/maximas des seg entity 1
                polygonProjection(projectionLine, boundingBoxRect, ref rectangleMin, ref rectangleMax);

                // calcul des minimas/maximas des seg entity 2
                circleProjection(projectionLine, circle._v2position, circle.m_radius, ref circleMin, ref circleMax);

                // vérifie l'overlap
                if (checkOverlap(rectangleMax, rectangleMin, circleMax, circleMin) == false)
                    return false;

            }

            // il y a overlap sur tous les axes => il y a collision
            return true;
        }

        private bool checkCollisionBetweenCircles(ShapeCircle circle1, ShapeCircle circle2)
        {
            float distance = (circle1._v2position - circle2._v2position).Length();

            float deltaRadius = circle1.m_radius + circle2.m_radius;

            // Circles that only touch (distance equal to the sum of the radii) count as colliding.
            if (distance > deltaRadius)
                return false;
            return true;
        }

        /// <summary>
        /// effectue un seg d'un rectangle sur un axe défini en paramètre
        /// </summary>
        /// <param name="projectionLine">l'axe de projection</param>
        /// <param name="boundingBox">le rectangle que l'on désire projeter</param>
        /// <param name="min">le minima du rectangle</param>
        /// <param name="max">le maxima du rectangle</param>
        private void polygonProjection(Vector2 projectionLine, Vector2[] boundingBox, ref float min, ref float max)
        {
            float projBB1 = Vector2.Dot(projectionLine, boundingBox[0]);
            float projBB2 = Vector2.Dot(projectionLine, boundingBox[1]);
            float projBB3 = Vector2.Dot(projectionLine, boundingBox[2]);
            float projBB4 = Vector2.Dot(projectionLine, boundingBox[3]);

            max = MathHelper.Max(projBB1, projBB2);
            max = MathHelper.Max(max, projBB3);
            max = MathHelper.Max(max, projBB4);

            min = MathHelper.Min(projBB1, projBB2);
            min = MathHelper.Min(min, projBB3);
            min = MathHelper.Min(min, projBB4);
        }

        /// <summary>
        /// A circle projects onto the axis as its centre's projection plus or minus the radius. The
        /// axis must be normalized for this to hold.
        /// </summary>
        private void circleProjection(Vector2 projectionLine, Vector2 position, float radius, ref float min, ref float max)
        {
            Vector2 point1 = position + (projectionLine * radius);
            Vector2 point2 = position - (projectionLine * radius);

            float proj1 = Vector2.Dot(projectionLine, point1);
            float proj2 = Vector2.Dot(projectionLine, point2);

            min = MathHelper.Min(proj1, proj2);
            max = MathHelper.Max(proj1, proj2);
        }
        

        /// <summary>
        /// verifie l'overlap entre deux projections d'objets sur un axe
        /// </summary>
        /// <param name="a1">une borne du premier segment</param>
        /// <param name="a2">l'autre borne du premier segment</param>
        /// <param name="b1">une borne du second segment</param>
        /// <param name="b2">l'autre borne du second segment</param>
        /// <returns>True si les segments se chevauchent</returns>
        private bool checkOverlap(float a1, float a2, float b1, float b2)
        {
            float max1 = MathHelper.Max(a1, a2);
            float min1 = MathHelper.Min(a1, a2);
            float max2 = MathHelper.Max(b1, b2);
            float min2 = MathHelper.Min(b1, b2);
            if ((max1 < min2) || (max2 < min1))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Created eagerly when the type is first used. All callers share one list of shapes.
        /// </summary>
        static Physics m_instance = new Physics(); // variable pour l'accès au singleton
        List<Shape>    m_listOfShape; // liste des shapes du système physique
        int            m_idShapeForCheckAllCollision; // index pour accélérer le test de collision à tous
    }
}
