// Stand-in for FinalIK (RootMotion IK library, working replacement): two-bone limb IK solved each LateUpdate.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class LimbIK : MonoBehaviour
    {
        public IKSolverLimb solver = new IKSolverLimb();

        private void LateUpdate()
        {
            solver.Update();
        }
    }

    public class IKSolverLimb
    {
        public Transform target;
        public Vector3 IKPosition;
        public float IKPositionWeight = 1f;
        public float IKRotationWeight = 1f;
        public float maintainRotationWeight;

        private Transform bone1, bone2, bone3, root;
        private Vector3 bendNormal;
        // Local rotations before and after the last solve: a bone still holding its solved
        // rotation has not been re-posed by anyone since, so it is solved again from its pose
        // before the last solve (IK does not pile up over frames).
        private Quaternion[] basePose = new Quaternion[3];
        private Quaternion[] solvedPose = new Quaternion[3];
        private bool solvedOnce;

        public void SetChain(Transform bone1, Transform bone2, Transform bone3, Transform root)
        {
            this.bone1 = bone1;
            this.bone2 = bone2;
            this.bone3 = bone3;
            this.root = root;
            solvedOnce = false;
            bendNormal = Vector3.Cross(bone2.position - bone1.position, bone3.position - bone2.position);
            if (bendNormal.sqrMagnitude < 1e-10f)
            {
                bendNormal = FallbackNormal(bone2.position - bone1.position);
            }
            bendNormal.Normalize();
        }

        internal void Update()
        {
            if (bone1 == null || bone2 == null || bone3 == null)
            {
                return;
            }
            Transform[] bones = { bone1, bone2, bone3 };
            for (int i = 0; i < 3; i++)
            {
                if (solvedOnce && SameRotation(bones[i].localRotation, solvedPose[i]))
                {
                    bones[i].localRotation = basePose[i];
                }
                basePose[i] = bones[i].localRotation;
            }

            if (target != null)
            {
                IKPosition = target.position;
            }
            Quaternion endRotation = bone3.rotation;

            float weight = Mathf.Clamp01(IKPositionWeight);
            if (weight > 0f)
            {
                SolvePosition(Vector3.Lerp(bone3.position, IKPosition, weight));
            }

            // The end bone keeps its pose from before the solve by maintainRotationWeight, then
            // turns to the target's rotation by IKRotationWeight.
            Quaternion rotation = Quaternion.Slerp(bone3.rotation, endRotation, Mathf.Clamp01(maintainRotationWeight));
            // Without a target, the rotation weight has no effect here. FinalIK's solver then
            // turns the end bone toward its IKRotation field, which this class lacks.
            if (target != null)
            {
                rotation = Quaternion.Slerp(rotation, target.rotation, Mathf.Clamp01(IKRotationWeight));
            }
            bone3.rotation = rotation;

            for (int i = 0; i < 3; i++)
            {
                solvedPose[i] = bones[i].localRotation;
            }
            solvedOnce = true;
        }

        // Law of cosines in the plane the chain bends in now; an unreachable goal straightens the
        // limb toward it.
        private void SolvePosition(Vector3 goal)
        {
            Vector3 a = bone1.position;
            Vector3 b = bone2.position;
            Vector3 c = bone3.position;
            float upper = (b - a).magnitude;
            float lower = (c - b).magnitude;

            Vector3 normal = Vector3.Cross(b - a, c - b);
            if (normal.sqrMagnitude > 1e-10f)
            {
                bendNormal = normal.normalized;
            }

            Vector3 toGoal = goal - a;
            float distance = toGoal.magnitude;
            if (distance < 1e-6f || upper < 1e-6f || lower < 1e-6f)
            {
                return;
            }
            Vector3 direction = toGoal / distance;
            distance = Mathf.Clamp(distance, Mathf.Abs(upper - lower), upper + lower);

            float cosAngle = Mathf.Clamp((upper * upper + distance * distance - lower * lower) / (2f * upper * distance), -1f, 1f);
            float sinAngle = Mathf.Sqrt(1f - cosAngle * cosAngle);
            Vector3 side = Vector3.Cross(direction, bendNormal);
            if (side.sqrMagnitude < 1e-10f)
            {
                side = Vector3.Cross(direction, FallbackNormal(direction));
            }
            side.Normalize();
            Vector3 knee = a + direction * (upper * cosAngle) + side * (upper * sinAngle);

            bone1.rotation = Quaternion.FromToRotation(b - a, knee - a) * bone1.rotation;
            Vector3 newKnee = bone2.position;
            bone2.rotation = Quaternion.FromToRotation(bone3.position - newKnee, a + direction * distance - newKnee) * bone2.rotation;
        }

        private Vector3 FallbackNormal(Vector3 direction)
        {
            Vector3 normal = root != null ? root.right : Vector3.right;
            normal = Vector3.Cross(Vector3.Cross(direction, normal), direction);
            if (normal.sqrMagnitude < 1e-10f)
            {
                normal = Vector3.Cross(direction, Mathf.Abs(direction.y) < 0.9f ? Vector3.up : Vector3.forward);
            }
            return normal.normalized;
        }

        private static bool SameRotation(Quaternion p, Quaternion q)
        {
            return p.x == q.x && p.y == q.y && p.z == q.z && p.w == q.w;
        }
    }
}
