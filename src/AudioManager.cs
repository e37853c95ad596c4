/*
 * Plays background music and one-shot effects through one persistent instance reached via
 * Instance. Music runs on two looping sources that trade roles: PlayBgm maps a BgmType to a clip
 * and starts CrossfadeTo, which fades the idle source in and the current one out, then swaps them.
 * Effects map an SfxId to a clip and play over one shared source, with a per-id cooldown that
 * drops repeats arriving too soon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum BgmType
{
    None,
    MainMenu,
    Shop,
    Memory,
    Craft,
    End
}

public enum SfxId
{
    // UI
    UIButtonHover,
    UIButtonClick,

    // Craft
    MaskHover,
    MaskClick,
    TimeChange
}

public class AudioManager : MonoBehaviour
{
    [Header("Audio Sources")]
    public AudioSource bgmA;
    public AudioSource bgmB;   // crossfade 双轨（第2个）
    public AudioSource sfx;

    [Header("BGM Clips")]
    public AudioClip bgmMainMenu;
    public AudioClip bgmShop;
    public AudioClip bgmMemory;
    public AudioClip bgmCraft;
    public AudioClip bgmEnd;

    [Header("SFX Clips")]
    public AudioClip sfxUIButtonHover;
    public AudioClip sfxUIButtonClick;
    public AudioClip sfxMaskHover;
    public AudioClip sfxMaskClick;
    public AudioClip sfxTimeChange;

    [Header("Volumes")]
    [Range(0f, 1f)] public float bgmVolume = 0.7f;
    [Range(0f, 1f)] public float sfxVolume = 0.9f;

    [Header("BGM Crossfade")]
    public float crossfadeTime = 0.6f;

    private AudioSource activeBgm;
    private AudioSource inactiveBgm;
    private Coroutine crossfadeCo;

    // 防止 Hover SFX 连续触发刷屏
    private readonly Dictionary<SfxId, float> lastPlayTime = new Dictionary<SfxId, float>();
    public float sfxCooldown = 0.04f;

    public static AudioManager Instance { get; private set; }

    /// <summary>
    /// A later instance destroys its own GameObject and returns before touching any state, so the
    /// first instance and its sources stay in use.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        // 兜底：如果 Inspector 没绑 AudioSource，就自动加一个
        if (!bgmA) bgmA = gameObject.AddComponent<AudioSource>();
        if (!bgmB) bgmB = gameObject.AddComponent<AudioSource>();
        if (!sfx)  sfx  = gameObject.AddComponent<AudioSource>();

        SetupBgmSource(bgmA);
        SetupBgmSource(bgmB);

        sfx.playOnAwake = false;
        sfx.volume = sfxVolume;

        activeBgm = bgmA;
        inactiveBgm = bgmB;
    }

    private void SetupBgmSource(AudioSource a)
    {
        a.playOnAwake = false;
        a.loop = true;
        // Music sources start silent, and their volume is raised only inside CrossfadeTo, so a
        // changed bgmVolume takes effect at the next fade.
        a.volume = 0f;
    }

    // ----------------- BGM -----------------

    public void PlayBgm(BgmType type, bool forceRestart = false)
    {
        AudioClip clip = GetBgmClip(type);
        // A BgmType with no clip, None included, does nothing. The check below skips only when the
        // same clip is also still playing, so a stopped track starts again with a fresh fade.
        if (!clip) return;

        // 如果已经在播同一首，且不强制重启，则不动
        if (!forceRestart && activeBgm.clip == clip && activeBgm.isPlaying)
            return;

        if (crossfadeCo != null) StopCoroutine(crossfadeCo);
        crossfadeCo = StartCoroutine(CrossfadeTo(clip));
    }

    private IEnumerator CrossfadeTo(AudioClip nextClip)
    {
        // 1) 启动 inactive（淡入）
        inactiveBgm.Stop();
        inactiveBgm.clip = nextClip;
        inactiveBgm.volume = 0f;
        inactiveBgm.Play();

        float t = 0f;
        // Clamped to at least 0.01 s so a zero crossfadeTime cannot divide by zero. With 0.6 s and
        // bgmVolume 0.7, after 0.3 s k is 0.5: the old track sits at half its start volume and the
        // new one at 0.35.
        float dur = Mathf.Max(0.01f, crossfadeTime);

        // Starting from the current volume lets a fade that cut off another continue from wherever
        // the old track had reached.
        float fromStart = activeBgm.volume;

        while (t < dur)
        {
            // Unscaled time keeps fades running while Time.timeScale is 0.
            t += Time.unscaledDeltaTime;
            float k = Mathf.Clamp01(t / dur);

            activeBgm.volume  = Mathf.Lerp(fromStart, 0f, k);
            inactiveBgm.volume = Mathf.Lerp(0f, bgmVolume, k);

            yield return null;
        }

        // 切换角色
        activeBgm.Stop();
        // Swapping roles makes the next PlayBgm compare against the clip that just faded in.
        var tmp = activeBgm;
        activeBgm = inactiveBgm;
        inactiveBgm = tmp;

        crossfadeCo = null;
    }

    private AudioClip GetBgmClip(BgmType type)
    {
        switch (type)
        {
            case BgmType.MainMenu: return bgmMainMenu;
            case BgmType.Shop:     return bgmShop;
            case BgmType.Memory:   return bgmMemory;
            case BgmType.Craft:    return bgmCraft;
            case BgmType.End:      return bgmEnd;
            default:               return null;
        }
    }

    // ----------------- SFX -----------------

    public void PlaySfx(SfxId id)
    {
        // 简单防抖（Hover 不要连拉刷屏）
        float now = Time.unscaledTime;
        // Cooldown is tracked per id, so different effects never block each other. With 0.04 s, a
        // call at 1.00 and then one at 1.03 drops the second without updating the stamp, while a
        // call at 1.05 plays.
        if (lastPlayTime.TryGetValue(id, out float last) && now - last < sfxCooldown)
            return;

        lastPlayTime[id] = now;

        AudioClip clip = GetSfxClip(id);
        if (!clip) return;

        sfx.PlayOneShot(clip, sfxVolume);
    }

    private AudioClip GetSfxClip(SfxId id)
    {
        switch (id)
        {
            case SfxId.UIButtonHover: return sfxUIButtonHover;
            case SfxId.UIButtonClick: return sfxUIButtonClick;
            case SfxId.MaskHover:     return sfxMaskHover;
            case SfxId.MaskClick:     return sfxMaskClick;
            case SfxId.TimeChange:    return sfxTimeChange;
            default:                  return null;
        }
    }
}
