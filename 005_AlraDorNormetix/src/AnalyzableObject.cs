/*
 * A shot marker whose mesh shows the primary hit colour when highlighted and the secondary colour
 * otherwise, with both colours read from SettingsManager's general settings. It recolours itself
 * when those settings change.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    [RequireComponent(typeof(MeshRenderer))]
    public class AnalyzableObject : AnalyzableObjectBase
    {
        [SerializeField] Material _normalMat;

        bool isHighlighted;

        public bool IsHighlighted { get { return isHighlighted; } }

        MeshRenderer renderer;
        protected void Awake()
        {
            renderer = gameObject.GetComponent<MeshRenderer>();
            // Starts in the colour of its highlight state, so a Highlight made before Awake on an
            // inactive object keeps the primary colour; otherwise it is the non-highlighted colour.
            UpdateMaterial();
            SettingsManager.e_GeneralSettingsChanged += CheckIfUpdateMaterial;
        }
        private void OnDestroy()
        {
            SettingsManager.e_GeneralSettingsChanged -= CheckIfUpdateMaterial;

        }
        /// <summary>
        /// Fetches the renderer here too, because Highlight can be called before Awake has run.
        /// </summary>
        internal void Highlight(bool highLight)
        {
            if(renderer == null)
                renderer = gameObject.GetComponent<MeshRenderer>();
            isHighlighted = highLight;
            UpdateMaterial();
        }

		/// <summary>
		/// Reassigns the colour only when it differs from the current setting for this highlight
		/// state.
		/// </summary>
		private void CheckIfUpdateMaterial()
		{
            if (this.IsHighlighted)
			{
				if (renderer.material.color != SettingsManager.Data.General.PrimaryHitColor)
				{
                    UpdateMaterial();
				}
			}
			else
			{

				if (renderer.material.color != SettingsManager.Data.General.SecondaryHitColor)
				{
					UpdateMaterial();
				}
			}
		}

        /// <summary>
        /// Reading renderer.material gives this object its own material instance, so the colour
        /// change does not affect other shots.
        /// </summary>
        internal void UpdateMaterial()
        {
            if (isHighlighted)
            {
                renderer.material.color = SettingsManager.Data.General.PrimaryHitColor;
            }
            else
            {
                renderer.material.color = SettingsManager.Data.General.SecondaryHitColor;
            }
        }
    }
}
