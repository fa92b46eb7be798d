/*
 * Drives a character's look: torch beam and glow state, torch customisation from a
 * TorchLoadScriptable, per-frame tinting of the character meshes toward
 * EnemyManager.currentEnemyTintTarget, and powerup particle effects. Start caches the Blend
 * parameter hash and builds one MaterialPropertyBlock per tint mesh, and Update depends on those
 * arrays, so tintMeshes must be assigned before Start runs. ToggleBeamState goes through
 * ToggleTorchComponents, which stores the torch state that TorchOn and IsTorchOn report. The
 * animation helpers act on whichever Animator is passed in, not only this character's.
 */
using System;
using UnityEngine;
//This script controls the character torch and animators

public class CharacterArt : MonoBehaviour
{
    //Create transform to attach torch mesh
    [Header("Torch Attach Point")]
    [SerializeField]
    private Transform torchParent;

    //Torch Beam transform
    [SerializeField]
    private Transform torchBeam;

    //The components of the torch that are not the beam
    [SerializeField]
    private GameObject[] torchComponents;

    //The 3D mask object
    public GameObject characterHighlight;
    public GameObject characterShadow;

    //Create array for player mesh
    [Header("Player Tint Meshes")]
    [SerializeField]
    private MeshRenderer[] tintMeshes;
    /// <summary>
    /// Parallel to tintMeshes by index; filled in Start and written back to the renderers every
    /// frame by SetPlayerColour.
    /// </summary>
    private MaterialPropertyBlock[] propertyBlocks;

    //Torch tints
    [Header("Torch Tints")]
    public MeshRenderer torchMesh;
    public ParticleSystem torchGlow;
    public SpriteRenderer torchGround;

    //Create animtor for player
    [Header("Animator")]
    public Animator animator;

    public Animator torchBeamAnimator;
    /// <summary>
    /// Set by PlayPowerupPFX and cleared by StopPFX.
    /// </summary>
    private ParticleSystem currentPowerupPFX;

    private bool torchOn;

    //Pass through node
    [Header("Rotation Node")]
    public Transform rotationNode;

    //Hash for animation parameter
    private int torchBlendHash;

    //Reference for a special torch effect
    private GameObject torchPFX;

    //Torch On Property
    public bool TorchOn
    {
        get  { return torchOn; }
        set { torchOn = value; }
    }

    /// <summary>
    /// GetPropertyBlock seeds each block from its renderer, so the colour lerp in SetPlayerColour
    /// starts from whatever _Color the renderer already overrides.
    /// </summary>
    private void Start()
    {
        //Map the hash
        torchBlendHash = Animator.StringToHash("Blend");

        //Create Array of property blocks the length of the tintMeshes array
        propertyBlocks = new MaterialPropertyBlock[tintMeshes.Length];

        //Loop through each character mesh for whole game optimisation
        for (int i = 0; i < tintMeshes.Length; i++)
        {
            //Create new property block
            propertyBlocks[i] = new MaterialPropertyBlock();

            //Set a reference to the property block
            tintMeshes[i].GetPropertyBlock(propertyBlocks[i]);
        }
    }

    //Update Player Colour
    void Update()
    {
        SetPlayerColour(Time.deltaTime);
    }

    public void TriggerAnim(Animator _animator, string _trigger)
    {
        _animator.SetTrigger(_trigger);
    }

    public void PlayAnim(Animator _animator, string _animToPlay)
    {
        // Plays on layer 0 from normalised time 0, so the state restarts from its first frame even
        // if it is already playing.
        _animator.Play(_animToPlay, 0, 0f);
    }

    public void SetAnimBool(Animator _animator, string _boolName, bool _newState)
    {
        _animator.SetBool(_boolName, _newState);
    }

    #region Torch/Beam Toggling

    public void SetTorchFloatAmount(float _amount)
    {
        torchBeamAnimator.SetFloat(torchBlendHash, _amount);
    }

    /// <summary>
    /// Only x and z change and y is kept: a local scale of (1, 3, 1) with _scale 2 becomes (2, 3,
    /// 2).
    /// </summary>
    public void SetTorchBeamScale(float _scale)
    {
        Vector3 scale = torchBeam.localScale;
        scale.x = _scale;
        scale.z = _scale;
        torchBeam.localScale = scale;
    }

    /// <summary>
    /// A lit torch sets the tint lerp to 0 and an unlit one sets it to 0.5. The highlight object is
    /// only switched while no powerup is active, so an active powerup leaves it as it was.
    /// </summary>
    public void ToggleBeamState(bool _newState)
    {
        ToggleTorchComponents(_newState);

        if (PowerupManager.Instance.currentActivePowerup == PowerUpType.None)
        {
            characterHighlight.SetActive(_newState);
        }

        if (_newState)
        {
            SetTintAmount(0f);
        }
        else
        {
            SetTintAmount(0.5f);
        }
    }

    public void ToggleTorchComponents(bool _newState)
    {
        SetAnimBool(torchBeamAnimator, "TorchOn", _newState);
        torchOn = _newState;
        torchGlow.gameObject.SetActive(_newState);

        // torchPFX only exists after SetTorchColours was given data with an end effect.
        if (torchPFX)
            torchPFX.SetActive(_newState);
    }

    public bool IsTorchOn()
    {
        return torchOn;
    }

    #endregion

    #region Torch Customisation

    /// <summary>
    /// Only material slot 0 of the torch mesh gets the tint; the glow particles and ground sprite
    /// get the same colour.
    /// </summary>
    public void SetTorchColours(Color _colour)
    {
        if (torchMesh == null || torchMesh.materials[0] == null)
        {
            return;
        }

        //Set the tint value on the materials
        torchMesh.materials[0].SetColor("_Tint", _colour);

        //Set the particle colour
        ParticleSystem.MainModule main = torchGlow.main;
        main.startColor = _colour;

        torchGround.color = _colour;
    }

    public void SetTorchColours(TorchLoadScriptable _data)
    {
        // Without an override material, only slot 0 is tinted and any other slots keep their
        // colour.
        if (_data.beamOverrideMat != null)
        {
            Material[] mats = torchMesh.materials;

            // Every slot gets its own copy of the override material, so the tint never reaches the
            // shared asset or another torch.
            for (int i = 0; i < torchMesh.materials.Length; i++)
            {
                mats[i] = new Material(_data.beamOverrideMat);
                mats[i].SetColor("_Tint", _data.torchColour);
            }

            torchMesh.materials = mats;
        }
        else
        {
            torchMesh.materials[0].SetColor("_Tint", _data.torchColour);
        }

        if (_data.glowOverrideMat != null)
        {
            torchGround.material = _data.glowOverrideMat;
            torchGround.color = _data.torchColour;
        }
        else
        {
            torchGround.color = _data.torchColour;
        }

        // Any earlier end effect is destroyed before the new one is spawned under the beam
        // animator, 5 units along its local z axis.
        if (_data.torchEndPFX != null)
        {
            if (torchPFX != null)
            {
                Destroy(torchPFX);
            }

            torchPFX = Instantiate(_data.torchEndPFX, torchBeamAnimator.transform);
            torchPFX.transform.localPosition = new Vector3(0f, 0f, 5f);
        }
        else if (torchPFX != null)
        {
            // Data without an end effect removes the previous torch's effect, so it does not carry
            // over.
            Destroy(torchPFX);
            torchPFX = null;
        }

        if (_data.meshOverride)
        {
            // Swaps sharedMesh on the first MeshFilter found under torchParent.
            torchParent.GetComponentInChildren<MeshFilter>().sharedMesh = _data.meshOverride;
        }

        // The glow particle start colour is set in every case, whichever overrides the data has.
        var main = torchGlow.main;
        main.startColor = _data.torchColour;
    }

    #endregion

    #region Torch/Player Material Overrides

    /// <summary>
    /// Writes _LerpValue on every material of every tint mesh.
    /// </summary>
    public void SetTintAmount(float _tintAmount)
    {
        int _length = tintMeshes.Length;

        for (int i = 0; i < _length; i++)
        {
            MeshRenderer mesh = tintMeshes[i];

            foreach (Material mat in mesh.materials)
            {
                mat.SetFloat("_LerpValue", _tintAmount);
            }
        }
    }

    public void SetPlayerColour(float _deltaTime)
    {
        // No tinting happens until an environment kit is loaded.
        if (EnvKitSpawner.Instance.currentKit == null)
        {
            return;
        }

        int _length = tintMeshes.Length;

        //Loop over the tint meshes
        for (int i = 0; i < _length; i++)
        {
            // Using deltaTime as the lerp factor moves the colour a fraction of the remaining gap
            // each frame. At 60 fps t is about 0.0167, so each frame covers about 1.7% of what is
            // left, and the colour eases toward the target without a fixed end time.
            propertyBlocks[i].SetColor("_Color", Color.Lerp(propertyBlocks[i].GetColor("_Color"), EnemyManager.currentEnemyTintTarget, _deltaTime));
            tintMeshes[i].SetPropertyBlock(propertyBlocks[i]);
        }
    }

    #endregion

    /// <summary>
    /// Each of the three powerup types spawns its own effect from DesignManager. The effect is
    /// parented with worldPositionStays false and placed at the character's local origin. None
    /// spawns nothing.
    /// </summary>
    public void PlayPowerupPFX(PowerUpType _type)
    {
        GameObject PFX = null;

        switch (_type)
        {
            case PowerUpType.CoinFrenzy:
                PFX = Instantiate(DesignManager.Instance.characterCoinPFX);
                break;

            case PowerUpType.SuperCharge:
                PFX = Instantiate(DesignManager.Instance.characterPowerPFX);
                break;

            case PowerUpType.SuperScore:
                PFX = Instantiate(DesignManager.Instance.characterScorePFX);
                break;
        }

        if (_type != PowerUpType.None)
        {
            PFX.transform.SetParent(transform, false);
            PFX.transform.localPosition = Vector3.zero;

            currentPowerupPFX = PFX.GetComponent<ParticleSystem>();
            currentPowerupPFX.Play();
        }
    }

    public void StopPFX()
    {
        // Returns early when no effect was started or the reference was already cleared.
        if (currentPowerupPFX == null) { return; }

        if (currentPowerupPFX.isPlaying)
        {
            currentPowerupPFX.Stop();
        }

        // The reference is dropped but the spawned object is not destroyed here.
        currentPowerupPFX = null;
    }
}

/// <summary>
/// Serializable holder for a character's movement speed bonus.
/// </summary>
[Serializable]
public class CharStats
{
    public float moveSpeedBonus;
}
