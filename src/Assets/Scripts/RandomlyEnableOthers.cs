using UnityEngine;

public class RandomlyEnableOthers : MonoBehaviour
{
    public bool enabled_function;

    //Para los transition maps, cada objeto tiene la posibilidad de no activarse, con esta funcion agregamos un poco de variabilidad
    private void Awake()
    {
        if(enabled_function)
        {
            for(int i=0;i<transform.childCount;i++)
            {
                int prob = Random.Range(0, 100) > 75 ? 0 : 1;

                if(prob==1)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
}
