/*
 * Base for scene controllers: Awake caches GameManager's instance, login and user, then calls
 * PostAwake for setup in the subclass.
 */
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class SceneController : MonoBehaviour
{
    protected GameManager game;
    protected LoginManager login;
    protected User user;

    void Awake()
    {
        game = GameManager.instance;
        login = game.login;
        user = game.user;

        PostAwake();
    }

    protected virtual void PostAwake()
    {

    }
}
