/// <summary>
/// Artificial neural network: a number of layers, each holding the same number of neurons.
/// </summary>
public class ann
{
    private neurons[][] layers;

    public ann(int _LayersCount, int _NeuronsCount)
    {
        layers = new neurons[_LayersCount][];
        for (int i = 0; i < _LayersCount; i++)
        {
            layers[i] = new neurons[_NeuronsCount];
            for (int j = 0; j < _NeuronsCount; j++)
            {
                layers[i][j] = new neurons();
            }
        }
    }

    public int getlayersLength()
    {
        return layers.Length;
    }
}
