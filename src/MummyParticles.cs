/*
 * Groups several particle systems so they can be moved to one world position and emit the same
 * particle count together as one burst.
 */
using UnityEngine;

public class MummyParticles : MonoBehaviour {

    public ParticleSystem[] mummyParticles;

    public void SetPosition(Vector3 pos)
    {
        for (int i = 0; i < mummyParticles.Length; i++)
        {
            mummyParticles[i].transform.position = pos;
        }
    }

    public void Emit(int count)
    {
        for (int i = 0; i < mummyParticles.Length; i++)
        {
            mummyParticles[i].Emit(count);
        }
    }

}
