/// <summary>
/// Holds an ann network and a float weights array. Its private helpers build an ann with the
/// arguments 10 and 10 and loop over that network's layers, so the create helper must run before
/// either loop touches network.
/// </summary>
public class NetworkManager
{
   private ann network;

   private float[] weights;



    public NetworkManager()
    {
       

    }



    void Creatnetwork(){
            //create Layers with nurons =========================================
         this.network = new ann(10,10); // create new network with (layers_count,neurons_Count)
   
    }



    void computeLayer(){


        for (int i = 0; i < network.getlayersLength() ; i++)
        {
            
        }
    }

    void createNeuronsForEachlayer(){

        for (int i = 0; i < network.getlayersLength() ; i++)
        {

              neurons[] layers = new neurons[10]; 
            
        }



    }





    int getNeronsFromlayer()
    {
      
      
      return 0;

    }

}
