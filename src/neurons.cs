/*
 * Holds an input sum and threshold; activation stores and returns their difference as output.
 */
using UnityEngine;

public class neurons
{

    float inputSum;
    float threshold; //bais value
    float outSignal;



    public neurons()
    {

        
    }

    public float activation(){

       this.outSignal = (this.inputSum - this.threshold);
       return this.outSignal;
    }


    public void CalculateSum(){


    }






}
