/*
 * Drives 2D lighting for four phases: a global Light2D takes a colour and intensity preset per
 * phase, and each phase may own a rig, a GameObject whose child Light2Ds are lit only in that
 * phase. Awake records each rig light's starting intensity as its base. SetPhaseInstant snaps
 * light and rigs. SetPhaseSmooth runs BlendAllTo, which lerps the global light while scaling the
 * outgoing rig from base to zero and the incoming one from zero to base, then turns the old rig
 * off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class DayPhaseLight : MonoBehaviour
{
    public enum Phase { MainMenu, Morning, Noon, Night }

    [System.Serializable]
    public struct Preset
    {
        public Color color;
        public float intensity;   // 直接使用 Global Light 2D 的原始 Intensity 数值
    }

    // 全局光源引用。建议在 Inspector 中拖入场景里唯一的那盏 Global Light 2D。
    public Light2D globalLight;

    [Header("Presets")]
    // 主菜单：纯白
    public Preset mainMenu  = new Preset { color = Color.white, intensity = 1.65f };
    public Preset morning   = new Preset{color = new Color32(136,255,218,255), intensity = 1.80f}; // #88FFDA
    public Preset noon      = new Preset{color = new Color32(255,246,136,255), intensity = 1.4f}; // #FFF688
    public Preset night     = new Preset{color = Color.white, intensity = 0.5f};

    public float transitionTime = 0.5f;

    /// <summary>
    /// The running blend, if any; BlendAllTo clears it when it finishes.
    /// </summary>
    private Coroutine co;

    [Header("Light Rigs (optional)")]
    public GameObject mainMenuRigRoot;
    public GameObject morningRigRoot;
    public GameObject noonRigRoot;
    public GameObject nightRigRoot;

    private Light2D[] mainMenuRigLights;
    private Light2D[] morningRigLights;
    private Light2D[] noonRigLights;
    private Light2D[] nightRigLights;

    private float[] mainMenuBaseInt;
    private float[] morningBaseInt;
    private float[] noonBaseInt;
    private float[] nightBaseInt;
    
    /// <summary>
    /// Serialized, so the phase chosen in the Inspector is the one Awake applies.
    /// </summary>
    [SerializeField] private Phase currentPhase = Phase.MainMenu;

    private void Awake()
    {
        CacheRig(mainMenuRigRoot, out mainMenuRigLights, out mainMenuBaseInt);
        CacheRig(morningRigRoot,  out morningRigLights,  out morningBaseInt);
        CacheRig(noonRigRoot,     out noonRigLights,     out noonBaseInt);
        CacheRig(nightRigRoot,    out nightRigLights,    out nightBaseInt);

        SetPhaseInstant(currentPhase);
    }

    private void CacheRig(GameObject root, out Light2D[] lights, out float[] baseInt)
    {
        if (!root)
        {
            lights = null;
            baseInt = null;
            return;
        }

        // Including inactive children captures lights in rigs that are switched off. The base
        // array is filled index for index, so the helpers can pair lights[i] with baseInt[i]. A
        // missing root leaves both arrays null, which every helper treats as no rig.
        lights = root.GetComponentsInChildren<Light2D>(true); // true能抓到“当前可能被关掉的灯”
        baseInt = new float[lights.Length];
        for (int i = 0; i < lights.Length; i++)
            baseInt[i] = lights[i] ? lights[i].intensity : 0f;
    }

    public void SetPhaseInstant(Phase p)
    {
        currentPhase = p;
        // Stopping a running blend first keeps it from overwriting the snapped values on its next
        // frame.
        if (co != null) StopCoroutine(co);
        if (globalLight != null)
            Apply(GetPreset(p));

        SetRigInstant(p);
    }

    public void SetPhaseSmooth(Phase p)
    {
        // The outgoing phase is read before currentPhase is overwritten, so the blend knows which
        // rig to fade out.
        Phase from = currentPhase;
        currentPhase = p;

        if (co != null) StopCoroutine(co);
        co = StartCoroutine(BlendAllTo(from, p, transitionTime));
    }

    // -------------------- Global Light --------------------

    private Preset GetPreset(Phase p)
    {
        // Any phase other than MainMenu, Morning or Noon maps to the night preset.
        return p switch
        {
            Phase.MainMenu => mainMenu, Phase.Morning => morning,
            Phase.Noon => noon, _ => night
        };
    }

    private void Apply(Preset t)
    {
        globalLight.color = t.color;
        globalLight.intensity = t.intensity;
    }

    // -------------------- Rig --------------------

    private void SetRigInstant(Phase p)
    {
        // 激活对应的 Rig，关闭其他 Rig
        if (mainMenuRigRoot) mainMenuRigRoot.SetActive(p == Phase.MainMenu);
        if (morningRigRoot)  morningRigRoot.SetActive(p == Phase.Morning);
        if (noonRigRoot)     noonRigRoot.SetActive(p == Phase.Noon);
        if (nightRigRoot)    nightRigRoot.SetActive(p == Phase.Night);

        // 激活的那个 Rig：恢复其内部每个灯到 base
        if (p == Phase.MainMenu) RestoreRig(mainMenuRigLights, mainMenuBaseInt);
        if (p == Phase.Morning)  RestoreRig(morningRigLights,  morningBaseInt);
        if (p == Phase.Noon)     RestoreRig(noonRigLights,     noonBaseInt);
        if (p == Phase.Night)    RestoreRig(nightRigLights,    nightBaseInt);
    }

    /// <summary>
    /// Writes the cached bases back, so a rig left partway through a blend regains its full
    /// intensities.
    /// </summary>
    private void RestoreRig(Light2D[] lights, float[] baseInt)
    {
        if (lights == null || baseInt == null) return;
        for (int i = 0; i < lights.Length; i++)
            if (lights[i]) lights[i].intensity = baseInt[i];
    }

    // -------------------- Blend (Global always) --------------------

    private IEnumerator BlendAllTo(Phase fromPhase, Phase toPhase, float time)
    {
        // 记录起始 Global 状态
        Color c0 = globalLight ? globalLight.color : Color.white;
        // Start values are read from the light itself, so a blend that interrupts another
        // continues from the partly blended colour and intensity.
        float i0 = globalLight ? globalLight.intensity : 1f;

        // 目标 Global
        var target = GetPreset(toPhase);

        // 目标 Rig root
        GameObject fromRoot = GetRigRoot(fromPhase);
        // When from and to are the same phase, both lookups return the same root and lights, so
        // the later LerpRig call wins each frame and the end step does not switch that rig off.
        GameObject toRoot = GetRigRoot(toPhase);

        var fromLights = GetRigLights(fromPhase);
        var fromBase   = GetRigBase(fromPhase);
        var toLights   = GetRigLights(toPhase);
        var toBase     = GetRigBase(toPhase);
        
        //  先保证只有这两组 Rig 开启，其余全关（防止删除后残留）
        ForceOnlyTheseTwoRigsOn(fromPhase, toPhase);

        // 目标rig：先把每盏灯强制压到 0
        if (toRoot)
        {
            toRoot.SetActive(true);           // 确保进入 blending
            SetRigIntensity(toLights, 0f);     // 开场全灭，不会“瞬亮再淡出”
        }
        // 0) 先处理时间
        if (time <= 0f)
        {
            // A zero or negative time skips the loop and snaps straight to the target, including
            // rig switching and restored bases.
            if (globalLight) Apply(target);
            SetRigInstant(toPhase);         // 开关对应 Rig + 恢复 Rig base
            co = null;
            yield break;
        }

        float t = 0f;

        while (t < time)
        {
            // Scaled Time.deltaTime makes the blend pause while Time.timeScale is 0. With time
            // 0.5, after 0.125 s a is 0.25: an outgoing light with base 2 sits at 1.5 and an
            // incoming one with base 2 at 0.5.
            t += Time.deltaTime;
            float a = Mathf.Clamp01(t / time);

            // Global：从 c0/i0 → target
            if (globalLight)
            {
                globalLight.color = Color.Lerp(c0, target.color, a);
                globalLight.intensity = Mathf.Lerp(i0, target.intensity, a);
            }

            // Rig：fromRoot 本来就开着，它只需要往下退
            LerpRig(fromLights, fromBase, 1f - a);

            // toRoot 必须是开启状态，它需要往上冲
            LerpRig(toLights, toBase, a);

            yield return null;
        }

        // 1) 最终归位
        if (globalLight) Apply(target);

        // 2) 关掉 from rig
        if (fromRoot && fromRoot != toRoot) fromRoot.SetActive(false);

        // 3) 恢复 to rig 到最终 base
        RestoreRig(toLights, toBase);

        co = null;
    }
    
    /// <summary>
    /// Switches off every rig other than the two involved, so a rig left on by an interrupted blend
    /// does not stay lit.
    /// </summary>
    private void ForceOnlyTheseTwoRigsOn(Phase a, Phase b)
    {
        // Two phases give at most two active rigs, and if a equals b only one stays on.
        bool needMenu    = (a == Phase.MainMenu) || (b == Phase.MainMenu);
        bool needMorning = (a == Phase.Morning)  || (b == Phase.Morning);
        bool needNoon    = (a == Phase.Noon)     || (b == Phase.Noon);
        bool needNight   = (a == Phase.Night)    || (b == Phase.Night);

        if (mainMenuRigRoot) mainMenuRigRoot.SetActive(needMenu);
        if (morningRigRoot)  morningRigRoot.SetActive(needMorning);
        if (noonRigRoot)     noonRigRoot.SetActive(needNoon);
        if (nightRigRoot)    nightRigRoot.SetActive(needNight);
    }

    // -------------------- helpers --------------------

    private GameObject GetRigRoot(Phase p)
    {
        return p switch
        {
            Phase.MainMenu => mainMenuRigRoot,
            Phase.Morning  => morningRigRoot,
            Phase.Noon     => noonRigRoot,
            _              => nightRigRoot
        };
    }

    private Light2D[] GetRigLights(Phase p)
    {
        return p switch
        {
            Phase.MainMenu => mainMenuRigLights,
            Phase.Morning  => morningRigLights,
            Phase.Noon     => noonRigLights,
            _              => nightRigLights
        };
    }

    private float[] GetRigBase(Phase p)
    {
        return p switch
        {
            Phase.MainMenu => mainMenuBaseInt,
            Phase.Morning  => morningBaseInt,
            Phase.Noon     => noonBaseInt,
            _              => nightBaseInt
        };
    }
    
    private void SetRigIntensity(Light2D[] lights, float value)
    {
        if (lights == null) return;
        for (int i = 0; i < lights.Length; i++)
            if (lights[i]) lights[i].intensity = value;
    }

    /// <summary>
    /// Scales from the cached base rather than the current value, so repeated calls do not
    /// compound: a base of 1.2 at factor 0.5 always gives 0.6.
    /// </summary>
    private void LerpRig(Light2D[] lights, float[] baseInt, float factor01)
    {
        if (lights == null || baseInt == null) return;
        for (int i = 0; i < lights.Length; i++)
            if (lights[i]) lights[i].intensity = baseInt[i] * factor01;
    }
}
