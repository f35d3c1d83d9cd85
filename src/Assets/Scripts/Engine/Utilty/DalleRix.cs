/*
 * Spline math for 3D curves. tSplineData holds a node's position, rotation and pull vector.
 * DalleRix evaluates one point of one segment per call: either a cubic Bezier between two nodes,
 * where each node's pull offsets its inner control point, or a Hermite curve between the middle
 * two of four nodes. Both curves are worked out axis by axis through the scalar BezierPoint and
 * HermitePoint. A rounding helper sits alongside them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CaldeLin
{
    public struct tSplineData
    {
        public Vector3 mPos;
        public Vector3 mRot;
        public Vector3 mPower;

        /// <summary>
        /// When no power is given, each axis of the pull comes from the matching rotation angle: 0
        /// degrees gives 1, 180 gives 0 and 360 gives -1.
        /// </summary>
        public tSplineData(Vector3 inpos, Vector3 inrot, object inpower = null)
        {
            mPos = inpos;
            mRot = inrot;

            // 考え方は引っ張ることに使うことが目的なのでどっちでもいいが、
            // 大きく引っ張て制御点が長ければ長いほど速さが増す問題がある、一方で小さい場合遅い

            if (inpower == null)
            {
                // 強さ定義：曲線の角度の計算合わせるため
                mPower.x = (180 - inrot.x) / 180;
                mPower.y = (180 - inrot.y) / 180;
                mPower.z = (180 - inrot.z) / 180;
            }
            else
            {
                // The unboxing cast throws unless inpower holds a boxed Vector3.
                mPower = (Vector3)inpower;
            }             
        }   
    }

    public static class DalleRix
    {
        /// <summary>
        /// 桁数指定で四捨五入を行います。
        /// </summary>
        /// <param name="indata"></param>
        /// <param name="inadj"></param>
        /// <returns></returns>
        public static float RoundLimit(float indata, float inadj)
        {
            // inadj is a scale factor, not a digit count: RoundLimit(1.234f, 100) gives
            // Round(123.4) / 100 = 1.23. Mathf.Round sends exact halves to the even integer, and
            // an inadj of 0 turns finite input into NaN.
            return Mathf.Round(indata * inadj) / inadj;
        }

        /// <summary>
        /// Ｂｅｚｉｅｒ:(３次関数限定)を区間割を求めます。
        /// ４点の制御点を元に曲線の形成を起こし、
        /// 曲線上にある任意の値（例：２．３点目と３．４点の比率２：８）
        /// </summary>
        public static float BezierPoint(float p0, float p1, float p2, float p3, float s)
        {
            // s runs from 0 to 1: s = 0 returns p0, s = 1 returns p3, and at s = 0.5 the four
            // weights are 1/8, 3/8, 3/8 and 1/8.
            float BezierTmp = 1.0f - s;

            float BezierPointRet =
                (p0 * BezierTmp * BezierTmp * BezierTmp)
                + (p1 * 3 * s * BezierTmp * BezierTmp)
                + (p2 * 3 * s * s * BezierTmp)
                + (p3 * s * s * s);

            return BezierPointRet;
        }

        /// <summary>
        /// エルミート補完を行います
        /// </summary>
        /// <param name="firstp"></param>first
        /// <param name="secondp"></param>second
        /// <param name="thirdp"></param>third
        /// <param name="fourthp"></param>four
        /// <param name="range"></param>range
        /// <param name="brend"></param>bias
        /// <returns></returns>
        public static float HermitePoint(float firstp, float secondp, float thirdp, float fourthp, float range, float brend)
        {
            float t1 = range;
            // これで、t^2
            float t2 = t1 * t1;            
            // これで、t^3
            float t3 = t2 * t1;

            // Each tangent is the mean of the two neighbouring differences, scaled by (1 - brend).
            // brend 0 gives Catmull-Rom tangents and brend 1 flattens them to zero.
            float d1 = (1 - brend) * 0.5f * ((secondp - firstp) + (thirdp - secondp));
            float d2 = (1 - brend) * 0.5f * ((thirdp - secondp) + (fourthp - thirdp));


            // Cubic Hermite basis: range 0 returns secondp and range 1 returns thirdp, so the
            // curve runs from the second point to the third.
            float ret =
                (2 * t3 - 3 * t2 + 1) * secondp + (t3 - 2 * t2 + t1) * d1 + (t3 - t2) * d2 + (-2 * t3 + 3 * t2) * thirdp;

            return ret;
        }

        // Splineの制御ポイントの前座標列挙計算
        public static Vector3 CalcBezier(List<tSplineData> inp, float step)
        {
            // 自分の前後のノードを制御点にする(角度)
            Vector3[] p = new Vector3[4];

            // 次の制御点が線上に現れるように引っ張り合いを支配
            p[1] = inp[0].mPos + inp[0].mPower;

            // Only the first two list entries are read, so the list needs at least two. Both inner
            // control points add the node's pull: the first to the start position, the second to
            // the end position.
            tSplineData nextnd = inp[1];
            p[2] = nextnd.mPos + nextnd.mPower;

            p[0] = inp[0].mPos;
            p[3] = inp[1].mPos;

            // ここから自由曲線
            var retpos = new Vector3();
            // step 0 returns inp[0].mPos and step 1 returns inp[1].mPos.
            retpos.x = DalleRix.BezierPoint(p[0].x, p[1].x, p[2].x, p[3].x, step);
            retpos.y = DalleRix.BezierPoint(p[0].y, p[1].y, p[2].y, p[3].y, step);
            retpos.z = DalleRix.BezierPoint(p[0].z, p[1].z, p[2].z, p[3].z, step);
            return retpos;
        }

        /// <summary>
        /// Needs at least four entries. p[0] and p[3] only shape the tangents, step 0 to 1 moves
        /// from p[1].mPos to p[2].mPos, and brend is passed through as the tangent scale.
        /// </summary>
        public static Vector3 CalcHermitian(List<tSplineData> p, float step, float brend)
        {
            Vector3[] pp = new Vector3[4];

            pp[0] = p[0].mPos;
            pp[1] = p[1].mPos;
            pp[2] = p[2].mPos;
            pp[3] = p[3].mPos;

            var retpos = new Vector3();
            retpos.x = DalleRix.HermitePoint(pp[0].x, pp[1].x, pp[2].x, pp[3].x, step, brend);
            retpos.y = DalleRix.HermitePoint(pp[0].y, pp[1].y, pp[2].y, pp[3].y, step, brend);
            retpos.z = DalleRix.HermitePoint(pp[0].z, pp[1].z, pp[2].z, pp[3].z, step, brend);
            return retpos;
        }
    }
}
