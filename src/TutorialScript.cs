/*
 * Pauses the level when initialised; Continue resumes play and removes the tutorial object.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class TutorialScript : MonoBehaviour
{
    private GameLevelManager _glm;

    public void Init(GameLevelManager glm)
    {
        _glm = glm;
        _glm.PauseGame();
    }

    public void Continue()
    {
        _glm.ResumeGame();
        Destroy(gameObject);
    }
}
