using UnityEngine;

public class EffectAnimationPlayer : MonoBehaviour
{
    public ParticleSystem[] particles;
    public UVAnimator[] uvs;

    private bool useParticle;
    private bool useUvs;
    private int particleCnt;
    private int uvCnt;

    // UNITY2017 가 컴포넌트 활성화시 부터 진행해버려서 Awake 에서 초기화 해주게 변경하게 했습니다.
    private void Awake()
    {
        useParticle = (particles != null && particles.Length != 0);
        useUvs = (uvs != null && uvs.Length != 0);
        // The counts are cached once, so changes to either array after Awake are ignored.
        particleCnt = (particles != null) ? particles.Length : 0;
        uvCnt = (uvs != null) ? uvs.Length : 0;
        OnDisable();
    }

    private void OnEnable()
    {
        if (useParticle)
        {
            for (int i = 0; i < particleCnt; i++)
            {
                particles[i].Play();
            }
        }
        if (useUvs)
        {
            for (int i = 0; i < uvCnt; i++)
            {
                uvs[i].Play();
            }
        }
    }

    private void OnDisable()
    {
        if (useParticle)
        {
            for (int i = 0; i < particleCnt; i++)
            {
                particles[i].Stop();
            }
        }
        if (useUvs)
        {
            for (int i = 0; i < uvCnt; i++)
            {
                uvs[i].Stop();
            }
        }
    }
}
