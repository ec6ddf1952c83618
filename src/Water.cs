using UnityEngine;

namespace LanreBex {
/// <summary>
/// One water cell with POS_NUM slots; state -1 marks an empty slot.
/// </summary>
public sealed class Water {
    public const int POS_NUM = 5;

    public GameObject[] gos;
    public sbyte[] states;
    public sbyte direction;
    // The main thread's context, made current there by Unity.
    readonly System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;

    public Water () {
        this.gos = new GameObject[POS_NUM];
        this.states = new sbyte[POS_NUM];
        for(int i = 0 ; i < POS_NUM ; i++) {
            this.gos[i] = null;
            this.states[i] = -1;
        }
        this.direction = 0;
    }

    /// <summary>
    /// The finalizer runs on the GC thread, where Unity's Destroy is not allowed, so it hands
    /// Clear to the main thread.
    /// </summary>
    ~Water() {
        context?.Post(_ => Clear(), null);
    }


    public void Clear() {
        for(int i = 0 ; i < POS_NUM ; i++) {
            if(this.gos[i] != null) {
                GameObject.Destroy(this.gos[i]);
                this.gos[i] = null;
            }

            this.states[i] = -1;
        }

        this.direction = 0;
    }


}

}
