/*
 * An editor-created asset that describes one scene for display: its name, a multi-line
 * description, a build index and a preview sprite. Each value is serialized and exposed through a
 * read-only property, and the string defaults are placeholders until they are filled in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlraDor.Normetix
{
    [CreateAssetMenu(fileName = "SceneDescription", menuName = "ScriptableObjects/General/Description")]
    public class SceneDescriptionSO : ScriptableObject
    {
        [SerializeField] private string _sceneName = "Name required";
        [SerializeField, Multiline] private string _sceneDescription = "Description required";
        /// <summary>
        /// Stays -1 until it is set. Build indices start at 0, so this default matches no scene in
        /// the build list.
        /// </summary>
        [SerializeField] private int _buildIndex = -1;
        [SerializeField] private Sprite _previewSprite;

        public string SceneName
        {
            get { return _sceneName; }
        }

        public string SceneDescription
        {
            get { return _sceneDescription; }
        }

        public int BuildIndex
        {
            get { return _buildIndex; }
        }

        public Sprite PreviewSprite
        {
            get { return _previewSprite; }
        }
    }
}
