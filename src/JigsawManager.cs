/*
 * Builds a 3x3 jigsaw on a UI canvas. Start lays out nine slots, rescales the source texture onto
 * a fixed-size canvas, cuts it into nine sprite pieces and scatters them at random. PuzzlePiece
 * and PuzzleSlot handle dragging and dropping and report each placement through OnPiecePlaced,
 * which checks every slot and fires the completion panel and event once. slots is public because
 * pieces search it when a drag ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class JigsawManager : MonoBehaviour
{
    [Header("Source")]
    public Texture2D sourceTexture;
    /// <summary>
    /// Created by CreateScaledTexture and destroyed here before it is replaced.
    /// </summary>
    Texture2D scaledSourceTexture;

    [Header("Scaling")]
    [Tooltip("缩放后切割的目标宽度（像素）")]
    public int targetWidth = 900;
    [Tooltip("缩放后切割的目标高度（像素）")]
    public int targetHeight = 900;
    [Tooltip("是否保持源图片的长宽比并在目标画布中居中（会在两侧/上下填充透明）")]
    public bool preserveAspect = true;

    [Header("References")]
    public RectTransform piecesParent;
    public RectTransform slotsParent;
    public Canvas canvas;
    public GameObject piecePrefab;
    public GameObject slotPrefab;

    [Header("Layout")]
    public Vector2 slotSize = new Vector2(150f, 150f);
    public Vector2 slotSpacing = new Vector2(10f, 10f);

    List<PuzzlePiece> pieces = new List<PuzzlePiece>();
    public List<PuzzleSlot> slots = new List<PuzzleSlot>();

    [Header("Completion UI")]
    public GameObject completionPanelInstance;

    /// <summary>
    /// Latches completion so the panel and the event fire at most once; nothing here resets it.
    /// </summary>
    bool isCompleted = false;
    [Tooltip("当拼图完成时触发。你可以在 Inspector 将自定义面板的显示/动画/声音等绑定到这里。")]
    public UnityEvent onPuzzleCompleted;
    [Tooltip("是否在完成时禁用所有碎片的交互（blocksRaycasts）。你也可以在 onPuzzleCompleted 中手动处理）。")]
    public bool disablePiecesOnComplete = true;

    void Start()
    {
        // The pieces need this canvas to turn pointer positions into local coordinates.
        if (canvas == null) canvas = GetComponentInParent<Canvas>();
        if (sourceTexture == null)
        {
            Debug.LogError("JigsawManager: sourceTexture 未设置。");
            return;
        }

        CreateSlots();
        CreatePiecesFromTexture();
        // Shuffling must follow piece creation, since it positions the list
        // CreatePiecesFromTexture builds.
        ShufflePieces();
    }

    void CreateSlots()
    {
        // 清理旧的
        foreach (Transform t in slotsParent) Destroy(t.gameObject);
        slots.Clear();

        int columns = 3; // columns fixed to 3
        int rows = 3; // rows fixed to 3

        // 将 slots 水平居中排列
        float startX = -(columns - 1) * (slotSize.x + slotSpacing.x) / 2f;
        // compute top edge so slots are centered vertically
        float startY = (rows - 1) * (slotSize.y + slotSpacing.y) / 2f;

        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < columns; x++)
            {
                int idx = y * columns + x;
                GameObject go;
                if (slotPrefab != null) go = Instantiate(slotPrefab, slotsParent);
                else
                {
                    go = new GameObject("Slot_" + idx, typeof(RectTransform), typeof(CanvasRenderer), typeof(Image));
                    go.transform.SetParent(slotsParent, false);
                    var img = go.GetComponent<Image>();
                    img.color = new Color(1,1,1,0.2f);
                }

                var rt = go.GetComponent<RectTransform>();
                rt.sizeDelta = slotSize;
                rt.anchoredPosition = new Vector2(startX + x * (slotSize.x + slotSpacing.x), startY - y * (slotSize.y + slotSpacing.y));

                var slot = go.AddComponent<PuzzleSlot>();
                // Row-major numbering (y*3+x) matches the pieces' correctIndex, which is how
                // completion is judged.
                slot.index = idx;
                slots.Add(slot);
            }
        }
    }

    void CreatePiecesFromTexture()
    {
        // 清理旧的
        foreach (Transform t in piecesParent) Destroy(t.gameObject);
        pieces.Clear();

        int columns = 3; // columns fixed to 3
        int rows = 3; // rows fixed to 3

        // 若无纹理则 avort
        if (sourceTexture == null)
        {
            Debug.LogError("JigsawManager: sourceTexture 为 null，无法切片。");
            return;
        }

        // 如果之前生成过缩放纹理，释放
        if (scaledSourceTexture != null)
        {
            Destroy(scaledSourceTexture);
            scaledSourceTexture = null;
        }

        try
        {
            // If scaling throws, for example on an unreadable texture, the original texture is cut
            // instead.
            scaledSourceTexture = CreateScaledTexture(sourceTexture, targetWidth, targetHeight, preserveAspect);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("JigsawManager: 缩放纹理失败，尝试使用原始纹理切割。错误：" + ex.Message);
            scaledSourceTexture = null;
        }

        var srcTex = (scaledSourceTexture != null) ? scaledSourceTexture : sourceTexture;

        // Integer division: 900x900 gives 300x300 pieces, and any remainder pixels are left out at
        // the right and bottom edges.
        int w = srcTex.width / columns;
        int h = srcTex.height / rows;

        for (int row = 0; row < rows; row++)
        {
            for (int col = 0; col < columns; col++)
            {
                int idx = row * columns + col;
                // Texture y counts up from the bottom, so with height 900 and h 300, row 0 takes y
                // 600 to 900 (the top strip), matching slot row 0 at the top.
                Rect r = new Rect(col * w, (srcTex.height - (row + 1) * h), w, h);
                Sprite s = Sprite.Create(srcTex, r, new Vector2(0.5f, 0.5f), 100f);

                GameObject go;
                if (piecePrefab != null) go = Instantiate(piecePrefab, piecesParent);
                else
                {
                    go = new GameObject("Piece_" + idx, typeof(RectTransform), typeof(CanvasRenderer), typeof(Image));
                    go.transform.SetParent(piecesParent, false);
                    var img = go.GetComponent<Image>();
                    img.preserveAspect = false;
                    img.raycastTarget = true;
                }

                var rt = go.GetComponent<RectTransform>();
                // Pieces take the slot size, not their sprite's pixel size.
                rt.sizeDelta = slotSize;

                go.GetComponent<Image>().sprite = s;

                var piece = go.AddComponent<PuzzlePiece>();
                piece.correctIndex = idx;
                piece.manager = this;

                // Initialize records the parent and position, and ShufflePieces later overwrites
                // that start position.
                piece.Initialize(canvas);

                pieces.Add(piece);
            }
        }
    }

    // 创建一个按目标尺寸缩放并可选保持长宽比的纹理拷贝
    Texture2D CreateScaledTexture(Texture2D src, int tgtW, int tgtH, bool preserveAspect)
    {
        // 注意：要在编辑器中对纹理 Import Settings 勾选 Read/Write Enabled 才可以用 GetPixels
        if (!src.isReadable)
        {
            throw new InvalidOperationException("sourceTexture 不是可读的，请在 Import 设置里勾选 Read/Write Enabled");
        }

        // The canvas is cleared to transparent first, so the margins stay empty when the aspect is
        // preserved.
        Texture2D result = new Texture2D(tgtW, tgtH, TextureFormat.RGBA32, false);
        Color[] cols = new Color[tgtW * tgtH];
        for (int i = 0; i < cols.Length; i++) cols[i] = Color.clear;
        result.SetPixels(cols);

        if (preserveAspect)
        {
            // A 1800x900 source into 900x900 gives scale min(0.5, 1) = 0.5, so 900x450 with
            // offsetY (900-450)/2 = 225, centred vertically.
            float scale = Mathf.Min((float)tgtW / src.width, (float)tgtH / src.height);
            int scaledW = Mathf.Max(1, Mathf.RoundToInt(src.width * scale));
            int scaledH = Mathf.Max(1, Mathf.RoundToInt(src.height * scale));
            int offsetX = (tgtW - scaledW) / 2;
            int offsetY = (tgtH - scaledH) / 2;

            // 简单的线性采样（快速且对拼图质量足够）
            for (int y = 0; y < scaledH; y++)
            {
                for (int x = 0; x < scaledW; x++)
                {
                    // Sampling at pixel centres, (x+0.5)/width, keeps u and v inside 0..1.
                    float u = (x + 0.5f) / scaledW;
                    float v = (y + 0.5f) / scaledH;
                    Color c = src.GetPixelBilinear(u, v);
                    result.SetPixel(x + offsetX, y + offsetY, c);
                }
            }
        }
        else
        {
            for (int y = 0; y < tgtH; y++)
            {
                for (int x = 0; x < tgtW; x++)
                {
                    float u = (x + 0.5f) / tgtW;
                    float v = (y + 0.5f) / tgtH;
                    Color c = src.GetPixelBilinear(u, v);
                    result.SetPixel(x, y, c);
                }
            }
        }

        // Apply uploads the SetPixel changes; until then sprites cut from this texture would not
        // show them.
        result.Apply();
        return result;
    }

    void ShufflePieces()
    {
        System.Random rng = new System.Random();
        // 计算 piecesParent 所允许的安全区域，确保碎片中心不会贴边
        float halfW = piecesParent.rect.width / 2f;
        float halfH = piecesParent.rect.height / 2f;

        // Keeping centres half a piece from each edge keeps every slot-sized piece inside
        // piecesParent.
        float marginX = slotSize.x / 2f;
        float marginY = slotSize.y / 2f;

        float minX = -halfW + marginX;
        float maxX = halfW - marginX;
        float minY = -halfH + marginY;
        float maxY = halfH - marginY;

        foreach (var p in pieces)
        {
            // Reparent to pieces area and set random anchored position within safe area
            p.transform.SetParent(piecesParent, false);

            float x = (float)(rng.NextDouble() * (maxX - minX) + minX);
            float y = (float)(rng.NextDouble() * (maxY - minY) + minY);

            var rt = p.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(x, y);
            // This random spot becomes where ResetToStart sends the piece back.
            p.SetStartPosition(new Vector2(x, y));
        }
    }

    /// <summary>
    /// Scans all slots on each placement and returns at the first empty or mismatched one, so
    /// completion needs all nine slots holding the piece whose correctIndex equals the slot index.
    /// </summary>
    public void OnPiecePlaced(PuzzlePiece piece, PuzzleSlot slot)
    {
        if (isCompleted) return;

        // check if all slots have correct pieces
        foreach (var s in slots)
        {
            if (s.placedPiece == null) return;
            if (s.placedPiece.correctIndex != s.index) return;
        }

        Debug.Log("拼图完成！");
        isCompleted = true; ShowCompletionPopup();
    }

    void ShowCompletionPopup()
    {
        // 只激活外部指定/注册的面板，不再创建默认面板
        if (completionPanelInstance != null)
        {
            completionPanelInstance.SetActive(true);
        }
        else
        {
            Debug.LogWarning("JigsawManager: completionPanelInstance 未设置，无法显示完成面板。请在 Inspector 指定场景中的面板对象或使用 SetCompletionPanelInstance 注册。");
        }

        if (disablePiecesOnComplete)
        {
            // Turning off raycasts through each piece's CanvasGroup stops any further dragging.
            SetPiecesInteractable(false);
        }

        // The event fires after the panel is shown and the pieces are locked.
        onPuzzleCompleted?.Invoke();
        

        Debug.Log("开启面板！");
    }

    // 绑定到面板上的按钮，点击关闭拼图面板
    public void OnCloseCompletion()
    {
        if (completionPanelInstance != null)
        {
            completionPanelInstance.SetActive(false);
        }
    }

    // 允许从 Inspector 或脚本指定面板实例（把场景中的面板拖到 Inspector，或在其他脚本调用此方法）
    public void SetCompletionPanelInstance(GameObject instance)
    {
        completionPanelInstance = instance;
    }

    // 将所有碎片设为可交互或禁用射线检测（用于完成时禁止重拖）
    public void SetPiecesInteractable(bool interactable)
    {
        foreach (var p in pieces)
        {
            if (p == null) continue;
            // A CanvasGroup is added if a piece lacks one; Initialize normally adds it already.
            var cg = p.GetComponent<CanvasGroup>();
            if (cg == null)
            {
                // 如果没有 CanvasGroup，则动态创建
                cg = p.gameObject.AddComponent<CanvasGroup>();
            }

            cg.blocksRaycasts = interactable;
        }
    }
}
