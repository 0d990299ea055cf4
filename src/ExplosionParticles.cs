/*
 * On every enable, activates the particle objects one at a time with m_play_gap seconds between
 * them. OnDisable switches all of them off.
 */
using UnityEngine;
using System.Collections;

public class ExplosionParticles : MonoBehaviour {

    public GameObject[] m_array_particles;
    public float m_play_gap = 1f;

    void OnEnable()
    {
        StartCoroutine(PlayParticles());
    }

    IEnumerator PlayParticles()
    {
        for (int i = 0, count = m_array_particles.Length; i < count; i++)
        {
            // Deactivating first means an object that is already active is restarted rather than
            // left as it was.
            m_array_particles[i].SetActive(false);
            m_array_particles[i].SetActive(true);

            yield return new WaitForSeconds(m_play_gap);
        }
    }

    void OnDisable()
    {
        for (int i = 0, count = m_array_particles.Length; i < count; i++)
        {
            m_array_particles[i].SetActive(false);
        }
    }



}
