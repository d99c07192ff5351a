/*
 * Moves a 2D player from input, lets it take over ("possess") nearby objects tagged Interactable,
 * and advances a puzzle by pairing the held object with the one in reach. Input callbacks set
 * movementInput, which FixedUpdate turns into velocity and Update turns into a sprite facing.
 * Trigger and collision callbacks track the object in reach in InteractableObjectGO, and
 * Action_performed reads it together with Possessing to pick up, combine or place objects. Each
 * success raises the static SmokeTriggerEvent with a step name for listeners such as
 * TriggerParticles. Steps are ordered: fence before rocks, rocks before the bush, and the wheel on
 * the valve loads the ending scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    public float Speed;
    public InteractableObject Possessing;
    public GameObject HachePrefab;
    public GameObject CaillouxPrefab;
    public GameObject FenceInWater;
    public GameObject RocksInWater;
    public GameObject Bush;
    public GameObject DamInRiver;
    public AudioClip enterPossessionSound;
    public AudioClip exitPossessionSound;
    public Transform ValveTransformPlaceholder;
    public GameObject postProcessFilterBegin;
    public GameObject postProcessFilterEnd;
    public Animator RiverAnimator;
    public Animator ContaminationAnimator;
    /// <summary>
    /// Static, so every subscriber hears every player; listeners compare the string (for example
    /// "Cailloux", "Filtre", "Dam") with their own key.
    /// </summary>
    public static event Action<PlayerController, string> SmokeTriggerEvent;

    private GameObject InteractableObjectGO;
    private PlayerInputActions playerInput;
    private Vector2 movementInput;
    private Rigidbody2D rb;
    private AudioSource audioSource;
    /// <summary>
    /// Set only when rocks go into an already placed fence; the Castor-on-Bush step checks it.
    /// </summary>
    private bool FilterIsOk = false;

    private Animator animator;
    public SpriteRenderer spriteRenderer;
    public Sprite[] playerOrientations;

    private void Awake()
    {
        playerInput = new PlayerInputActions();
        // movementInput keeps the last value read until canceled resets it to zero, so releasing
        // input stops the player.
        playerInput.PlayerControls.Movement.performed += ctx => { movementInput = ctx.ReadValue<Vector2>(); };
        playerInput.PlayerControls.Movement.canceled += ctx => { movementInput = Vector2.zero; };
        playerInput.PlayerControls.Action.performed += Action_performed;
        playerInput.PlayerControls.Quit.performed += Quit_performed;
        playerInput.Enable();
    }

    /// <summary>
    /// Detaches the held object and shows the player again; the player is moved 1 unit up-right of
    /// a Castor or 5 units down-left of a Rocher, and stays put for anything else. Nothing happens
    /// while nothing is held.
    /// </summary>
    private void Quit_performed(InputAction.CallbackContext obj)
    {
        if (Possessing != null && Possessing.name == "Castor") 
        {
            QuitCastor();
        }
        else if (Possessing != null && Possessing.name == "Rocher")
        {
            Possessing.transform.parent = null;
            transform.position = new Vector3(Possessing.transform.position.x - 5, Possessing.transform.position.y - 5, 0);
            Possessing = null;
            ShowPlayer();
        }
        else if(Possessing != null)
        {
            Possessing.transform.parent = null;
            Possessing = null;
            ShowPlayer();
        }
    }

    /// <summary>
    /// Runs at most one pick-up branch, then every combination check below, so one press can take
    /// over an object and use it. Bush, Valve, Tronc_Partie2 and FilterPlaceHolder are targets only
    /// and are never taken over.
    /// </summary>
    private void Action_performed(InputAction.CallbackContext obj)
    {
        //if player doesnt possess anyone in wich he interacts with, do the action
        if (InteractableObjectGO != null && InteractableObjectGO.name == "TasPierre" && Possessing == null)
        {
            HidePlayer();
            SmokeTriggerEvent?.Invoke(this, "Cailloux");
            // The pile itself is not held; a new Cailloux is spawned as the player's child, so the
            // pile can be used again.
            GameObject newGameObject = GameObject.Instantiate(CaillouxPrefab, transform);
            newGameObject.name = "Cailloux";
            Possessing = newGameObject.GetComponent<InteractableObject>();
        }
        else if (InteractableObjectGO != null && (InteractableObjectGO.name == "Bush" || InteractableObjectGO.name == "Valve" || InteractableObjectGO.name == "Tronc_Partie2" || InteractableObjectGO.name == "FilterPlaceHolder"))
        {
            //do nothing
        }
        else if (InteractableObjectGO != null && Possessing == null)
        {
            HidePlayer();
            Possessing = InteractableObjectGO.GetComponent<InteractableObject>();
            Possessing.transform.parent = this.transform;
            Possessing.transform.localPosition = Vector3.zero;
        }

        //DO WINNING ACTIONS
        if (InteractableObjectGO != null && Possessing != null && (InteractableObjectGO.name == "BoutDeHache" && Possessing.name == "Tuyau" || Possessing.name == "BoutDeHache" && InteractableObjectGO.name == "Tuyau"))
        {
            // The condition groups as (BoutDeHache touched while holding Tuyau) or (Tuyau touched
            // while holding BoutDeHache), because && binds tighter than ||; both are replaced by a
            // held HacheFinal.
            SmokeTriggerEvent?.Invoke(this, "Player");
            GameObject.Destroy(InteractableObjectGO);
            GameObject.Destroy(Possessing.gameObject);
            GameObject newGameObject = GameObject.Instantiate(HachePrefab, transform);
            newGameObject.name = "HacheFinal";
            Possessing = newGameObject.GetComponent<InteractableObject>();
        }

        if (InteractableObjectGO != null && Possessing != null && InteractableObjectGO.name == "Tronc_Partie2" && Possessing.name == "HacheFinal")
        {
            SmokeTriggerEvent?.Invoke(this, "CutDownTree");
            GameObject.Destroy(InteractableObjectGO);
            GameObject.Destroy(Possessing.gameObject);            
            Possessing = null;
            ShowPlayer();
        }

        if (InteractableObjectGO != null && Possessing != null && InteractableObjectGO.name == "FilterPlaceHolder" && Possessing.name == "Grillage1")
        {
            SmokeTriggerEvent?.Invoke(this, "Filtre");
            // The active fence is what the Cailloux step below checks.
            FenceInWater.SetActive(true);
            GameObject.Destroy(Possessing.gameObject);
            Possessing = null;
            ShowPlayer();
        }

        if (InteractableObjectGO != null && Possessing != null && InteractableObjectGO.name == "FilterPlaceHolder" && Possessing.name == "Cailloux")
        {
            // Without the fence the rocks stay held and the Impossible animation plays instead.
            if (FenceInWater.activeInHierarchy)
            {
                SmokeTriggerEvent?.Invoke(this, "Filtre");
                RocksInWater.SetActive(true);
                GameObject.Destroy(Possessing.gameObject);
                Possessing = null;
                ShowPlayer();
                FilterIsOk = true;
                RiverAnimator.SetTrigger("DecontaminateFilter");
            }
            else
            {
                HandleWrongAction();
            }

        }

        if (InteractableObjectGO != null && Possessing != null && InteractableObjectGO.name == "Bush" && Possessing.name == "Castor")
        {
            if (FilterIsOk)
            {
                SmokeTriggerEvent?.Invoke(this, "Bush");
                Bush.SetActive(false);
                // QuitCastor runs first, so the player is visible beside the Castor during the
                // three-second wait for the dam.
                QuitCastor();
                StartCoroutine(BuildMeADam(3));
            }
            else
            {
                HandleWrongAction();
            }
        }

        if (InteractableObjectGO != null && Possessing != null && InteractableObjectGO.name == "Valve" && Possessing.name == "Volant")
        {
            //quit wheel
            Possessing.transform.parent = null;
            // The wheel is left at the placeholder instead of following the player.
            Possessing.transform.position = ValveTransformPlaceholder.position;
            Possessing = null;
            //play anim
            ContaminationAnimator.SetTrigger("OK");
            GameObject.Destroy(RiverAnimator.gameObject);
            HandleEndGame();

        }

    }

    /// <summary>
    /// Needs a non-null Possessing; both callers reach it only when the held object is named
    /// Castor.
    /// </summary>
    private void QuitCastor()
    {
        Possessing.transform.parent = null;
        transform.position = new Vector3(Possessing.transform.position.x + 1, Possessing.transform.position.y + 1, 0);
        Possessing = null;
        ShowPlayer();
    }

    //wait for castor to be fed
    private IEnumerator BuildMeADam(int seconds)
    {
        // The coroutine belongs to this component, so destroying or deactivating the player before
        // the delay ends stops the dam from appearing.
        yield return new WaitForSeconds(seconds);
        SmokeTriggerEvent?.Invoke(this, "Dam");
        DamInRiver.SetActive(true);
        
    }

    private void ShowPlayer()
    {
        // Only the alpha changes, so the tint is kept; like HidePlayer it also fires an animation
        // trigger and plays a sound.
        Color color = spriteRenderer.color;
        color.a = 255;
        spriteRenderer.color = color;
        animator.SetTrigger("ExitPossession");
        audioSource.clip = exitPossessionSound;
        audioSource.Play();
    }

    private void HidePlayer()
    {
        Color color = spriteRenderer.color;
        color.a = 0;
        spriteRenderer.color = color;
        animator.SetTrigger("TakePossession");
        audioSource.clip = enterPossessionSound;
        audioSource.Play();
    }

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        // Fence, rocks and dam start hidden so that completing each puzzle step makes them appear.
        FenceInWater.SetActive(false);
        RocksInWater.SetActive(false);
        DamInRiver.SetActive(false);
        
    }

    private void FixedUpdate()
    {
        rb.velocity = movementInput * Speed;
    }

    //Trigger Collisions

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only one target is remembered; entering a second Interactable replaces the first.
        if (collision.gameObject.tag == "Interactable")
        {
            InteractableObjectGO = collision.gameObject;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Interactable")
        {
            // Leaving any Interactable clears the target, even if another is still overlapping;
            // the collision callbacks below behave the same way.
            InteractableObjectGO = null;
        }
    }

    //CollisionPhysic

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Interactable")
        {
            InteractableObjectGO = collision.gameObject;
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Interactable")
        {
            InteractableObjectGO = null;
        }
    }


    /// <summary>
    /// Chooses a sprite from movementInput: index 0 when idle or facing down, 2 sideways, 4 up, 3
    /// for up-diagonals, 1 for down-diagonals, with flipX for left-facing ones. Straight directions
    /// need exact values like (1, 0); diagonals need both components past 0.5, so (0.71, 0.71)
    /// gives index 3. playerOrientations needs at least five entries.
    /// </summary>
    private void SetPlayerOrientation()
    {
        float x = movementInput.x;
        float y = movementInput.y;
        bool isFlip = false;
        Sprite chosenOrientation = playerOrientations[0];

        //positif x
        if (x == 1 && y == 0)
        {
            chosenOrientation = playerOrientations[2];
        }
        if (x > 0.5 && y > 0.5)
        {
            chosenOrientation = playerOrientations[3];

        }
        if (x == 0 && y == 1)
        {
            chosenOrientation =  playerOrientations[4];

        }
        //negatif x 
        if (x < -0.5 && y > 0.5)
        {
            chosenOrientation = playerOrientations[3];
            isFlip = true;
        }
        if (x == -1 && y == 0)
        {
            chosenOrientation = playerOrientations[2];
            isFlip = true;
        }
        if (x < -0.5 && y < -0.5)
        {
            chosenOrientation = playerOrientations[1];
            isFlip = true;
        }
        if (x == 0 && y == -1)
        {
            chosenOrientation = playerOrientations[0];
        }


        if (x > 0.5 && y < -0.5 )
        {
            chosenOrientation = playerOrientations[1];

        }

        spriteRenderer.sprite = chosenOrientation;
        spriteRenderer.flipX = isFlip;
       

    }

    private void Update()
    {
        SetPlayerOrientation();
        
    }

    private void HandleWrongAction()
    {
        animator.SetTrigger("Impossible");
    }

    private void HandleEndGame()
    {
        // The scene is loaded by name, so it must be listed in the build settings.
        SceneManager.LoadScene("Jordan_Cinematics");
    }
}
