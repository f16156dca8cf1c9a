/*
 * Two equality comparers decide whether Revit elements count as the same: one by element id, one
 * by placement. The location comparer sends rooms and spaces to CheckRoom. It compares curve-based
 * elements by curve intersection and length. It compares point-based elements through the string
 * built by GetLocationHash, which joins view, category, optional level, type, point coordinates,
 * rotation and family-instance flip flags, so equal strings mean matching placement. Both
 * comparers hash by element id.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace JALRANIX.BIT.ModelChecker.Revit.API
{
   
    /// <summary>
    /// Simple comparer for Element by their ElementId
    /// </summary>
    class ElementComparerID : IEqualityComparer<Element?>
    {
        /// <summary>
        /// Two nulls compare equal because both sides lift to null, while one null against an
        /// element gives false.
        /// </summary>
        public bool Equals(Element? x, Element? y)
        {
            return x?.Id.IntegerValue == y?.Id.IntegerValue;
        }

        /// <summary>
        /// The integer id is used directly, so elements equal under Equals share a hash.
        /// </summary>
        public int GetHashCode(Element obj)
        {

            return obj.Id.IntegerValue;
        }
    }
    class ElementComparerLocation : IEqualityComparer<Element?>
    {
        public bool Equals(Element? x, Element? y)
        {
            if (x == null && y == null) return true;
            if (x == null || y == null) return false;
            // A room can match only a room and a space only a space; any mixed pair involving
            // either is unequal before location is looked at.
            if (x is Room || y is Room || x is Space || y is Space)
            {
                if (x is Room rmX && y is Room rmY)
                    return CheckRoom(rmX, rmY);
                else if (x is Space spX && y is Space spY)
                    return CheckRoom(spX, spY);
                else return false;
            }
            // Elements without a location can't be matched by placement, so they are never equal
            // here.
            if (x.Location == null || y.Location == null)
                return false;
            // A view-specific element never matches a model element.
            if (x.ViewSpecific != y.ViewSpecific)
                return false;

            // if category and space
            if(x.Category?.Id.IntegerValue != y.Category?.Id.IntegerValue)
                return false;

            if (x.GetTypeId()?.IntegerValue != y.GetTypeId().IntegerValue) return false;
            // if both location curve
            if (x.Location is LocationCurve lc)
            {
               
                // A curve element compared with an element of another location kind falls through
                // to the final false.
                if (y.Location is LocationCurve lcY)
                {
                    SetComparisonResult res = lc.Curve.Intersect(lcY.Curve);
                    // Identical curves report Equal. Overlap also holds for partly shared curves,
                    // so the length check (within 0.01 internal units) keeps only curves of
                    // practically the same extent.
                    return (Math.Abs(lc.Curve.Length - lcY.Curve.Length) < 0.01 && (res == SetComparisonResult.Overlap || res == SetComparisonResult.Equal));
                }
            }
            else if (x.Location is LocationPoint && y.Location is LocationPoint)
            {
                // Point-based elements are equal only when every part of their hash strings
                // matches, so coordinates must match exactly as formatted, not within a tolerance.
                return (GetLocationHash(x) == GetLocationHash(y));
            }


                // Mixed location kinds and kinds other than point or curve end here.
                return false;
            
        }

        public int GetHashCode(Element obj)
        {

            return obj.Id.IntegerValue;
        }

        /// <summary>
        /// Check room is same by checking all its boundaries are the same
        /// </summary>
        /// <param name="rmX"></param>
        /// <param name="rmY"></param>
        /// <returns>True when the rooms share their boundaries</returns>
        public static bool CheckRoom([NotNull] Element rmX, [NotNull] Element rmY)
        {
            if (rmX == null)
            {
                throw new ArgumentNullException(nameof(rmX));
            }

            if (rmY == null)
            {
                throw new ArgumentNullException(nameof(rmY));
            }

            #region same room check
            //id is same??
            if (rmX.Id.IntegerValue == rmY.Id.IntegerValue)
            {
                // The same element passed twice is not reported as a duplicate of itself.
                return false;
            }
            #endregion
            #region are they on the same level?
            //IS IT ON SAME LEVEL??
            if (rmX.LevelId.IntegerValue != rmY.LevelId.IntegerValue)
            {
                return false;
            }
            #endregion
            else
            {
                SpatialElement spRmX = (SpatialElement)rmX;
                SpatialElement spRmY = (SpatialElement)rmY;
                #region zero area check
                // The boundary comparison runs only when at least one of the two has an area of
                // 0.00001 or less; for example, areas 120 and 0 continue, while areas 120 and 80
                // return false.
                if (Math.Abs(spRmX.Area) > 0.00001 && Math.Abs(spRmY.Area) > 0.00001)
                {
                    return false;
                }
                #endregion
                #region same boundary check
                SpatialElementBoundaryOptions areOpts = new SpatialElementBoundaryOptions();
                // Only the first boundary loop is compared; a spatial element with no boundary
                // loops is not treated as a duplicate.
                IList<IList<BoundarySegment>> loopsX = spRmX.GetBoundarySegments(areOpts);
                IList<IList<BoundarySegment>> loopsY = spRmY.GetBoundarySegments(areOpts);
                if (loopsX.Count == 0 || loopsY.Count == 0)
                    return false;
                IList<BoundarySegment> boundaryX = loopsX[0];
                IList<BoundarySegment> boundaryY = loopsY[0];
                // Every segment of X's first loop must overlap some segment of Y's, but Y may have
                // extra segments, so swapping the arguments can give a different answer.
                foreach (var segA in boundaryX)
                {
                    var res = boundaryY.Any(segB =>
                    {
                        // Only an Overlap result counts as a match for a segment pair.
                        return segA.GetCurve().Intersect(segB.GetCurve()) == SetComparisonResult.Overlap;
                    });

                    if (!res)
                        return false;
                }
                #endregion
            }
            
            // Reached when the levels match, the area check lets the comparison run and each
            // segment found an overlapping partner.
            return true;
           
        }

        /// <summary>
        /// Generate location hash code for <see cref="Element"/>
        /// </summary>
        /// <param name="e"></param>
        /// <returns>Location hash string</returns>
        [NotNull]
        [Localizable(false)]
        public static string GetLocationHash([NotNull] Element e)
        {
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }
            // Rooms and spaces hash to category plus level, so all placed ones of a category on
            // one level share a hash; those with an invalid level get "Skip".
            if (e is Room || e is Space)
            {
                if (e.LevelId.IntegerValue != ElementId.InvalidElementId.IntegerValue)
                    return e.Category.Id.IntegerValue.ToString() + e.LevelId.IntegerValue.ToString();
                else
                    return "Skip";
            }

            Location l = e.Location;

            // Curve-based elements all get one shared marker string, and other non-point locations
            // get "Skip", so only point-based elements reach the full hash.
            if (!(l is LocationPoint lp))
            {
                if (!(l is LocationCurve))
                {
                    return "Skip";
                }
                else
                {
                    return "Curve Based";
                }
            }

            string catStr = e.Category?.Id.IntegerValue.ToString() ?? string.Empty;
            string viewStr = e.ViewSpecific ? e.OwnerViewId.IntegerValue.ToString() : string.Empty;
            // Level is included only for the two category ids listed; for other categories that
            // part stays empty.
            string levelStr = e.Category is not null && (e.Category.Id.IntegerValue == -2001330 || e.Category.Id.IntegerValue == -2000100) ? e.LevelId.IntegerValue.ToString() : string.Empty;
            // Parts are separated, so adjacent numbers can't run together.
            string hash = viewStr + "|" + catStr + "|" + levelStr + "|" + e.GetTypeId().IntegerValue;

            // Invariant culture keeps the decimal separator the same across locales, and the full
            // double text means even a tiny offset yields a different hash.
            if (lp.Point != null)
            {
                hash += "|" + lp.Point.X.ToString(System.Globalization.CultureInfo.InvariantCulture);
                hash += "|" + lp.Point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
                hash += "|" + lp.Point.Z.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            // Groups leave rotation out of the hash.
            if (e is not Group)
            {
                hash += "|" + lp.Rotation.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            if (e is not FamilyInstance inst) return hash;

            // Flip digits are appended without separators, and flags an instance can't flip are
            // left out; for example, a mirrored instance with facing flipped and hand not flipped
            // gives "110" when both can flip.
            hash += inst.Mirrored ? "1" : "0";

            if (inst.CanFlipFacing)
            {
                hash += inst.FacingFlipped ? "1" : "0";
            }

            if (inst.CanFlipHand)
            {
                hash += inst.HandFlipped ? "1" : "0";
            }

            // The work-plane digit is added last, and only when the work plane can flip.
            if (!inst.CanFlipWorkPlane) return hash;
            hash += inst.IsWorkPlaneFlipped ? "1" : "0";

            return hash;
        }
    }
}
