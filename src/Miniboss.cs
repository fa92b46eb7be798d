/*
 * Exposes animation, tint and effect hooks that other code uses to drive a miniboss. Tinting
 * writes a _LerpValue float on every material of the tintable meshes. Start sets it to 1,
 * StartTint fades it to 0 over 1.5 seconds, and TintBack raises it back to 1.
 */
using UnityEngine;
using System.Collections;

public class Miniboss : MonoBehaviour {
    [Header("Animator")]
    [SerializeField]
    Animator controller;

    [Header("PFX")]
    [SerializeField]
    GameObject bossSpawnPFX;

    [SerializeField]
    GameObject bossDeathPFX;

    [Header("Tintable Meshes")]
    [SerializeField]
    MeshRenderer[] tintableMeshes;

    private void Start() {
        SetTintColour(1);
    }

    public void SetAnimatorTrigger(string _trigger) {
        controller.SetTrigger(_trigger);
    }

    public void SetAnimatorBool(string _name, bool _newState) {
        controller.SetBool(_name, _newState);
    }

    public void PlayAnimation(string _animation) {
        controller.Play(_animation, 0, 0);
    }

    void SetTintColour(float _tintAmount) {
        for (int i = 0; i < this.tintableMeshes.Length; i++) {
            // Renderer.materials gives per-renderer material instances, so the tint affects only
            // this boss.
            foreach (var material in this.tintableMeshes[i].materials) {
                material.SetFloat("_LerpValue", _tintAmount);
            }
        }
    }

    public void StartTint() {
        StartCoroutine(LerpTint());
    }

    IEnumerator LerpTint() {
        float timer = 1.5f;

        while (timer >= 0) {
            timer -= Time.deltaTime;
            // The last step runs after timer has gone negative, so the value ends slightly past 0:
            // timer -0.01 gives about -0.007. TintBack likewise ends slightly above 1.
            this.SetTintColour(timer / 1.5f);
            yield return null;
        }
    }

    public void TintBack() {
        StartCoroutine(LerpTintBack());
    }

    IEnumerator LerpTintBack() {
        float timer = 1.5f;

        while (timer >= 0) {
            timer -= Time.deltaTime;
            this.SetTintColour((1.5f - timer) / 1.5f);
            yield return null;
        }
    }

    public void PlaySpawnPFX(Vector3 _pos) {
        PFXManager.PlayPFX(this.bossSpawnPFX, _pos, PFXManager.Instance.transform);

        AudioController.Play("Boss_GroundSpawn");
    }

    public void PlayDeathPFX(Vector3 _pos) {
        PFXManager.PlayPFX(this.bossDeathPFX, _pos, PFXManager.Instance.transform);
    }

    public void PlayDeathAnim() {
        controller.SetTrigger("Die");

        AudioController.Play("Boss_Dead");
    }

    public void Die() {
        // Destroys the boss immediately. PlayDeathAnim only starts the Die trigger and sound.
        Destroy(this.gameObject);
    }
}
