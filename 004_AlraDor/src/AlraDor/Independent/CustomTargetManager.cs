/*
 * Manages the user-made custom target. The user picks a .jpg through a file dialog, and the
 * manager spawns a preview from a prefab with that image as its texture. It rescales the preview
 * within the config's minScale to maxScale box. On exit it clones the result off-screen and stores
 * the clone in the shared config. Image loading runs in a coroutine that raises e_OnImageSelected,
 * and OnTextureSelected handles that event by replacing the preview. targetScale is used both for
 * new previews and for the percentages pushed back to CustomTargetEditor.UpdateUI.
 */
using System.Collections;
using SimpleFileBrowser;
using UnityEngine;

namespace AlraDor.Independent
{
    public class CustomTargetManager : MonoBehaviour
    {
        //Delegates

        public delegate void OnCustomTargetUpdated(GameObject customTarget);

        /// <summary>
        /// Receives the raw file bytes, not a decoded texture.
        /// </summary>
        public delegate void OnImageSelected(byte[] texture);

        public delegate void OnToggleTargets(bool activation);

        //Events
        public static event OnCustomTargetUpdated e_OnCustomTargetUpdated;

        /// <summary>
        /// StartEditor raises this with false and ExitEdit raises it with true, each from a finally
        /// block.
        /// </summary>
        public static event OnToggleTargets e_OnToggleTargets;
        /// <summary>
        /// Awake subscribes this manager's own OnTextureSelected to this instance event, and
        /// OnDestroy removes it.
        /// </summary>
        public event OnImageSelected e_OnImageSelected;

        [SerializeField] private CustomTargetEditor editor = null;
        [SerializeField] private GameObject customTargetPrefab = null;
        [SerializeField] private Transform customTargetSpawnPosition = null;

        /// <summary>
        /// The preview object in the scene; it stays null until an image has been picked.
        /// </summary>
        private GameObject customTarget = null;
        private ICustomTarget customTargetInstance = null;

        /// <summary>
        /// The last applied scale. Each newly spawned preview reuses it, so a new image keeps the
        /// size already chosen.
        /// </summary>
        private Vector3 targetScale = Vector3.zero;

        [SerializeField] private Vector3 spawnOffset = Vector3.zero;

        [SerializeField] private CustomTargetScriptableConfig config = null;


        private bool isOn = false;
        public bool IsOn => isOn;
        #region MonoBehavior

        private void Awake()
        {
            // Starts at the midpoint of the config box. For example, min (1, 1, 0.1) and max (3,
            // 3, 0.1) give (2, 2, 0.1).
            targetScale = (config.maxScale + config.minScale) / 2;

            e_OnImageSelected += OnTextureSelected;
        }

        private void OnDestroy()
        {
            e_OnImageSelected -= OnTextureSelected;
        }

        #endregion

        #region Singleton

        private static CustomTargetManager _instance = null;
        public static CustomTargetManager Instance => _instance;

        /// <summary>
        /// On first use this finds a CustomTargetManager in the scene and caches it. Instance stays
        /// null until this method has run. If no manager exists, it returns null and searches again
        /// on the next call.
        /// </summary>
        public static CustomTargetManager GetInstance()
        {
            if (_instance != null)
                return _instance;

            _instance = FindAnyObjectByType<CustomTargetManager>();

            return _instance;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The dialog runs in a coroutine, so UpdateUI here shows the current targetScale before
        /// any image is chosen. The new preview reuses that same scale.
        /// </summary>
        public void CreateCustomTarget()
        {
            SelectImageForTarget();
            UpdateUI();
        }

        public void ExitEdit()
        {
            try
            {
                if (customTarget != null)
                {
                    // The config range reaches the preview through ICustomTarget before the
                    // preview is cloned. The clone at (999, 999, -500) becomes
                    // config.currentCustomTarget, and the preview itself moves one unit behind it
                    // to z -501.
                    customTargetInstance.Setup(config.minScale, config.maxScale);
                    GameObject instance = Instantiate(customTarget, new Vector3(999, 999, -500),
                        customTarget.transform.rotation);
                    customTarget.transform.position = new Vector3(999, 999, -501);
                    config.currentCustomTarget = instance;

                    // Listeners receive the clone, not the preview.
                    e_OnCustomTargetUpdated?.Invoke(config.currentCustomTarget);
                }

                isOn = false;
                UIManager.Hide<CustomTargetEditor>();
            }
            finally
            {
                // Being in finally, this sends true to listeners even if setup, cloning or hiding
                // the panel throws.
                e_OnToggleTargets?.Invoke(true);
            }
        }

        public void StartEditor()
        {
            try
            {
                UIManager.Show<CustomTargetEditor>();
                isOn = true;

                // Only an existing target, which is one left from an earlier edit, gets a new
                // preview; otherwise the user must load an image first.
                if (customTarget != null)
                    SpawnPreviewTarget();
            }
            finally
            {
                e_OnToggleTargets?.Invoke(false);
            }
        }

        #endregion

        #region Image Instance and Loading

        /// <summary>
        /// Replaces customTarget with a new clone of itself, parented to the spawn point at its
        /// local origin and sized to targetScale. The object it was cloned from is not destroyed
        /// here.
        /// </summary>
        private void SpawnPreviewTarget()
        {
            if (customTarget != null)
            {
                customTarget = Instantiate(customTarget, customTargetSpawnPosition);
                customTarget.transform.localPosition = Vector3.zero;
                customTarget.transform.localScale = targetScale;

                customTargetInstance = customTarget.GetComponent<ICustomTarget>();
            }
        }

        #region File Select & Image Loading

        private void SelectImageForTarget()
        {
            // Offers only .jpg files; the false argument hides the all-files filter.
            FileBrowser.SetFilters(false, new FileBrowser.Filter(".jpg", ".jpg"));
            FileBrowser.SetDefaultFilter(".jpg");

            StartCoroutine(ShowLoadDialogCoroutine());
        }

        private IEnumerator ShowLoadDialogCoroutine()
        {
            // Show a load file dialog and wait for a response from user
            // Load file/folder: files only, as the image is read from a file, Allow multiple selection: false
            // Initial path: default (Documents), Initial filename: empty
            // Title: "Load Files and Folders", Submit button text: "Load"
            yield return FileBrowser.WaitForLoadDialog(FileBrowser.PickMode.Files, false, null, null,
                "Load Files and Folders", "Load");

            // Dialog is closed
            // Print whether the user has selected some files/folders or cancelled the operation (FileBrowser.Success)
            Debug.Log(FileBrowser.Success);

            if (FileBrowser.Success)
            {
                // Print paths of the selected files (FileBrowser.Result) (null, if FileBrowser.Success is false)
                for (int i = 0; i < FileBrowser.Result.Length; i++)
                    Debug.Log(FileBrowser.Result[i]);

                // Multi-selection is off, so only the first path is read. A null or empty result
                // ends the coroutine without raising the event.
                byte[] bytes = FileBrowserHelpers.ReadBytesFromFile(FileBrowser.Result[0]);
                if (bytes == null)
                    yield break;

                if (bytes.Length == 0)
                    yield break;

                // The bytes reach OnTextureSelected through the subscription made in Awake.
                e_OnImageSelected?.Invoke(bytes);
            }
        }

        private void LoadTexture(byte[] image)
        {
            if (customTarget == null)
                return;

            // Renderer.material gives this renderer its own material instance, so the new texture
            // does not change the prefab's shared material.
            Material material = customTarget.GetComponentInChildren<Renderer>().material;

            Texture2D texture = new Texture2D(2, 2);
            // LoadImage decodes the bytes and resizes the 2x2 placeholder to the image's real
            // dimensions.
            texture.LoadImage(image);
            
            Debug.Log(texture.texelSize);
            
            material.mainTexture = texture;
        }

        /// <summary>
        /// Each new image destroys the old preview and spawns a new prefab instance offset by
        /// spawnOffset at the current targetScale. LoadTexture runs last because it needs
        /// customTarget to be set.
        /// </summary>
        private void OnTextureSelected(byte[] texture)
        {
            if (customTarget != null)
            {
                Destroy(customTarget);
                customTargetInstance = null;
            }


            customTarget = Instantiate(customTargetPrefab, customTargetSpawnPosition);
            customTarget.transform.localPosition = Vector3.zero + spawnOffset;
            customTarget.transform.localScale = targetScale;

            customTargetInstance = customTarget.GetComponent<ICustomTarget>();

            LoadTexture(texture);
        }

        #endregion

        #region Image Manipulation

        /// <summary>
        /// Modifies the custom target dimension based on the config file limits.
        /// </summary>
        /// <param name="dimensions">The dimensions to replace or add (depends on add)</param>
        /// <param name="add">If true it will add the the dimensions, else it will replace the values with the given ones</param>
        public void ModifyTargetDimension(Vector3 dimensions, bool add = false)
        {
            // With no preview, nothing changes; targetScale and the sliders keep their old values.
            if (customTarget == null)
                return;

            Vector3 newScale = customTarget.transform.localScale;

            if (add)
                newScale += dimensions;
            else
                newScale = dimensions;

            // Each axis is clamped separately; for example, with a max x of 3, an input of 5
            // becomes 3.
            newScale.x = Mathf.Clamp(newScale.x, config.minScale.x, config.maxScale.x);
            newScale.y = Mathf.Clamp(newScale.y, config.minScale.y, config.maxScale.y);
            newScale.z = Mathf.Clamp(newScale.z, config.minScale.z, config.maxScale.z);

            // Storing the clamped value keeps targetScale inside the config box, so UpdateUI
            // reports percentages from 0 to 100.
            targetScale = newScale;

            customTarget.transform.localScale = targetScale;
            
            UpdateUI();
        }

        /// <summary>
        /// Maps per-axis percentages to a scale with min + (max - min) * p / 100. For example, min
        /// x 1, max x 3 and p 30 give 1 + 2 * 0.3 = 1.6. The compound assignments change only the
        /// local range copy, and the overload above clamps any result outside the box.
        /// </summary>
        public void ModifyTargetDimension(Vector3Int dimenstionMultiplication)
        {
            Vector3 allowedDimenstionSpace = config.maxScale - config.minScale;
            float x = allowedDimenstionSpace.x *= dimenstionMultiplication.x / 100f;
            float y = allowedDimenstionSpace.y *= dimenstionMultiplication.y / 100f;
            float z = allowedDimenstionSpace.z *= dimenstionMultiplication.z / 100f;

            Vector3 newScale = new Vector3(x, y, z) + config.minScale;

            ModifyTargetDimension(newScale);
        }

        /// <summary>
        /// Inverts the percentage mapping with (targetScale - min) / (max - min) * 100 per axis.
        /// For example, x 1.6 in the range 1 to 3 gives 30, which the editor sliders then display.
        /// </summary>
        public void UpdateUI()
        {
            // Calculate the UI
            Vector3 dimensionRange = config.maxScale - config.minScale;

            Vector3 adjustedScaleSpace = targetScale - config.minScale;

            Vector3 scalePercentages = new Vector3(adjustedScaleSpace.x / dimensionRange.x,
                adjustedScaleSpace.y / dimensionRange.y, adjustedScaleSpace.z / dimensionRange.z);

            scalePercentages *= 100;

            // Update UI
            editor.UpdateUI(scalePercentages);
        }

        #endregion

        #endregion
    }
}
