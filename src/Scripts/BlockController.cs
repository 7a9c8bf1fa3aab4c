/*
 * Runs one block's highlight and detach sequences as timed states on a StateManager, and reacts to
 * each state starting or ending by swapping the Block child's material, toggling the animator's
 * shaking flag and pushing the rigidbody. Highlight and Detach queue states at offsets that add up
 * from zero. Update advances the manager by the frame time, and the handlers attached in Start
 * apply the visuals. A piece touching the block while it is warned or detached hands it to the
 * Pile for destruction.
 */
using LanroRex.Orchestration;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlockController : MonoBehaviour
{
    private Animator animator;
    private StateManager<BlockStateKind> stateManager = new StateManager<BlockStateKind>();

    public float highlightDuration = 1.0f;
    public float detachWarnDuration = 1.0f;
    public float detachDuration = 5.0f;

    public IEnumerable<BlockStateKind> BlockStates => this.stateManager.States;

    public void Highlight()
    {
        var startTime = 0.0f;
        this.stateManager.BeginState(BlockStateKind.Highlighted, startTime);
        startTime += this.highlightDuration;
        this.stateManager.EndState(BlockStateKind.Highlighted, startTime);
    }

    public void Detach()
    {
        // With the default durations, DetachWarned starts at 0, Detached runs from 1.0 to 6.0, and
        // ReadyForDestroy starts at 6.0.
        var startTime = 0.0f;
        this.stateManager.BeginState(BlockStateKind.DetachWarned, startTime);
        startTime += this.detachWarnDuration;
        this.stateManager.BeginState(BlockStateKind.Detached, startTime);
        startTime += this.detachDuration;
        this.stateManager.EndState(BlockStateKind.Detached, startTime);
        this.stateManager.BeginState(BlockStateKind.ReadyForDestroy, startTime);
    }

    private void OnStateStarted(object sender, StateEventArgs<BlockStateKind> e)
    {
        if (e.StateKind == BlockStateKind.Highlighted)
        {
            var block = transform.Find("Block").gameObject;
            var meshRenderer = block.GetComponent<MeshRenderer>();
            var material = Resources.Load("Materials/Block.Highlighted", typeof(Material)) as Material;
            meshRenderer.material = material;
        }
        else if (e.StateKind == BlockStateKind.DetachWarned)
        {
            this.animator.SetBool("IsShaking", true);

            var block = transform.Find("Block").gameObject;
            var meshRenderer = block.GetComponent<MeshRenderer>();
            var material = Resources.Load("Materials/Block.Highlighted", typeof(Material)) as Material;
            meshRenderer.material = material;
        }
        else if (e.StateKind == BlockStateKind.Detached)
        {
            // Shaking stops when the warning phase gives way to the detached phase.
            this.animator.SetBool("IsShaking", false);

            var block = transform.Find("Block").gameObject;
            var meshRenderer = block.GetComponent<MeshRenderer>();
            var material = Resources.Load("Materials/Block.Detached", typeof(Material)) as Material;
            meshRenderer.material = material;

            var rigidBody = this.GetComponent<Rigidbody>();
            // One downward impulse of unit size starts the fall.
            rigidBody.AddForce(new Vector3(0.0f, -1.0f, 0.0f), ForceMode.Impulse);
        }
    }

    private void OnStateEnded(object sender, StateEventArgs<BlockStateKind> e)
    {
        // Ending any state other than Detached restores the base Block material, while a finished
        // Detached state keeps its detached look.
        if (e.StateKind != BlockStateKind.Detached)
        {
            var block = transform.Find("Block").gameObject;
            var meshRenderer = block.GetComponent<MeshRenderer>();
            var material = Resources.Load("Materials/Block", typeof(Material)) as Material;
            meshRenderer.material = material;
        }
    }

    private void Start()
    {
        this.animator = this.GetComponent<Animator>();

        this.stateManager.StateStarted += this.OnStateStarted;
        this.stateManager.StateEnded += this.OnStateEnded;
    }

    private void Update()
    {
        // Advancing by frame time means the durations given to Highlight and Detach are in
        // seconds.
        this.stateManager.Tick(Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Matches only objects named exactly PieceBlock(Clone), the name Unity gives an
        // instantiated copy of an object named PieceBlock.
        if (other.name.Equals("PieceBlock(Clone)"))
        {
            if (this.stateManager.States.Contains(BlockStateKind.DetachWarned) ||
                this.stateManager.States.Contains(BlockStateKind.Detached))
            {
                var pile = GameObject.Find("Pile").GetComponent<PileController>();
                pile.DestroyDetachedBlock(this.gameObject);
            }
        }
    }
}
