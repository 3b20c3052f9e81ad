/*
 * Drives the local hero from touch input. While enabled it binds move and attack handlers to
 * UIManager controls, and it unbinds them when disabled. Update turns the hero toward the stick,
 * and the animator's root motion moves it. Attack input becomes an Attack RPC sent to every
 * client.
 */
using UnityEngine;

public class HeroController : MonoBehaviour
{
    public Hero HeroPlayer;
    public CharacterController charController;
    public bool lockRotation;
    public bool lockMovement;

    [SerializeField] private float rotationSpeed = 50;

    public Vector2 moveAxis = Vector2.zero;

    public static HeroController LocalController;

    void OnEnable()
    {
        // Without UIManager the handlers cannot bind. The player then leaves through PartyManager
        // or, if that is also missing, the error is logged and the Login scene loads.
        if (UIManager.Instance == null)
        {
            if (PartyManager.Instance != null)
            {
                PartyManager.Instance.LeaveMMCButton();
            }
            else
            {
                Crittercism.LogHandledException(new System.Exception("PartyManager and UIManager were null OnDisable HeroController"));
                UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
            }
        }
        else
        {
            UIManager.Instance.MoveJoystick.onMoveStart.AddListener(OnMove);
            UIManager.Instance.MoveJoystick.onMoveEnd.AddListener(OnStopMove);
            UIManager.Instance.GetButton(UIManager.ActionInput.Attack).RegisterButton(OnInputAttack, UIAbilityButton.ButtonEvent.Down);
        }
    }
        
    void OnDisable()
    {
        if (UIManager.Instance == null)
        {
            if (PartyManager.Instance != null)
            {
                PartyManager.Instance.LeaveMMCButton();
            }
            else
            {
                Crittercism.LogHandledException(new System.Exception("PartyManager and UIManager were null OnDisable HeroController"));
                UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
            }
        }
        else
        {
            // Removes exactly the listeners OnEnable added, so enabling again does not double
            // them.
            UIManager.Instance.MoveJoystick.onMoveStart.RemoveListener(OnMove);
            UIManager.Instance.MoveJoystick.onMoveEnd.RemoveListener(OnStopMove);
            UIManager.Instance.GetButton(UIManager.ActionInput.Attack).ClearButton();
        }
    }

    void Awake()
    {
        charController = GetComponent<CharacterController>();
    }

    void OnAnimatorMove()
    {
        if (lockMovement)
            return;

        // deltaPosition is this frame's animation displacement; dividing by deltaTime gives the
        // per-second velocity SimpleMove expects, and SimpleMove also applies gravity.
        Vector3 velocity = (HeroPlayer.characterAnimator.deltaPosition / Time.deltaTime);
        charController.SimpleMove(velocity);
    }

    void OnMove()
    {
        HeroPlayer.characterAnimator.SetBool("Moving", true);
        HeroPlayer.PlayMoveSpeech();
    }

    void OnStopMove()
    {
        moveAxis = Vector3.zero;
        HeroPlayer.characterAnimator.SetBool("Moving", false);
    }

    void Update()
    {
        moveAxis = new Vector2(ETCInput.GetAxis("Horizontal"), ETCInput.GetAxis("Vertical"));

        // No turning while the stick is at rest or lockRotation is set.
        if(moveAxis != Vector2.zero && !lockRotation)
            transform.LookAtAxis(moveAxis, rotationSpeed);
    }

    void OnInputAttack()
    {
        HeroPlayer.photonView.RPC("Attack", PhotonTargets.All);
    }
}
