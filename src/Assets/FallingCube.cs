using UnityEngine;
using UnityEngine.UI;

public class FallingCube : MonoBehaviour
{
    //Refernzen zu Orte
    public GameObject placedCubePrefab;
    private float xBorder = 2;
    private float zBorder = 2;
    private float area;
    //Refernzen zu Materials
    public Material blueMaterial;
    public Material greenMaterial;
    public Material purpleMaterial;
    public Material yellowMaterial;
    //Referenzen zu Sounds
    public AudioSource gameOverSound;
    public AudioSource collisionSound;
    public AudioSource disappearSound;
    //Referenzen zu Text
    public Text pointInfo;
    public Text manual;
    public Text bestPointsInfo;
    //Referenz zu Rigidbody
    private Rigidbody rb;
    private bool gameOver;
    private bool gameStart;
    //Referenz zu Punkte
    private int points;
    // Start is called before the first frame update
    void Start()
    {
        //Referenz zu Rigidbody
        rb = GetComponent<Rigidbody>();
        if (PlayerPrefs.HasKey("BestPoints"))
        {
            bestPointsInfo.text = "Beste Punktzahl: " + PlayerPrefs.GetInt("BestPoints");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // SetActive(false) stops further Update calls, so the best score is checked only once per
        // game over.
        if (gameOver)
        {
            //Deaktiviert den aktuellen Cube nach GameOver
            gameObject.SetActive(false);
            if (PlayerPrefs.HasKey("BestPoints"))
            {
                //Abfragen ob die Punkte größer sind als die Vorgängerpunkte
                if (points > PlayerPrefs.GetInt("BestPoints"))
                {
                    //Neuen Punkte zu PlayerPref setzen
                    PlayerPrefs.SetInt("BestPoints", points);
                }
            }
            else
            {
                // The first finished game creates the key, whatever the score is.
                PlayerPrefs.SetInt("BestPoints", points);
            }
            return;
        }
        // Once the counted area passes 21.8, it is rebuilt from scratch: cubes at or below y -2
        // are removed and only cubes between -2 and -1.3 are counted again.
        if (area > 21.8f)
        {
            area = 0;

            //Speichert alle PlacedCubes in einem Array
            GameObject[] placedCubes = GameObject.FindGameObjectsWithTag("PlacedCube");
            //For Schleife -> Weg vom Cubes die eine zu große Area unter sich gesetzt haben und neue Area
            foreach (GameObject cube in placedCubes)
            {
                if (cube.transform.position.y <= -2)
                {
                    Destroy(cube);
                }
                else if (cube.transform.position.y <= -1.3f)
                {
                    // Only the footprint is summed, so a 0.95 cube adds 0.9025 and a 2.85 by 0.95
                    // cube adds 2.7075.
                    area = area + (cube.transform.localScale.x * cube.transform.localScale.z);
                }
            }
            disappearSound.Play();
        }
        //Funktion zum steuern des Cubes
        if (!gameStart)
        {
            // The same DownArrow press that starts the game does not also move the cube, because
            // of the return below.
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                gameStart = true;
                rb.useGravity = true;
                manual.gameObject.SetActive(false);
            }
            else
            {
                // Gravity is switched off on every frame until the start key is pressed, so after
                // a restart the cube hangs at height 6.
                rb.useGravity = false;
            }
            return;
        }
        // The height is taken from the current position, so the physics fall goes on. Only one
        // arrow key is handled per frame.
        float newXPosition = transform.position.x;
        float newZPosition = transform.position.z;
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            newXPosition = newXPosition + 1;
            if (newXPosition > xBorder)
            {
                newXPosition = xBorder;
            }
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            newXPosition = newXPosition - 1;
            if (newXPosition < -xBorder)
            {
                newXPosition = -xBorder;
            }
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            newZPosition = newZPosition + 1;
            if (newZPosition > zBorder)
            {
                newZPosition = zBorder;
            }
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            newZPosition = newZPosition - 1;
            if (newZPosition < -zBorder)
            {
                newZPosition = -zBorder;
            }
        }

        transform.position = new Vector3(newXPosition, transform.position.y, newZPosition);
    }
    /// <summary>
    /// Position, material and scale are read before anything else, because this same cube is reused
    /// and moved back to the top. The placed copy is built from these values.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        //Speichert postion des letzten Cubes ab
        Vector3 oldCubePosition = transform.position;
        //Speichert Material des letzten Cubes ab
        Material oldCubeMaterial = GetComponent<MeshRenderer>().material;
        //Speichert Skalierung des letzten Cubes ab
        Vector3 oldCubeSize = transform.localScale;
        // Überprüft ob der Cube unter der festgelegten Höhe ist
        if (oldCubePosition.y < 4 && !gameOver)
        {
            collisionSound.Play();
            //Steigert die Punkte um 1 nach jeder Kollison
            pointInfo.text = "Punkte: " + (++points);
            //Addiert die Fläche des Cubes zur Area, wenn er unter der Grenze liegt
            if (transform.position.y < -2)
            {
                area = area + (transform.localScale.x * transform.localScale.z);
            }
            //Setzt Postion des aktuellen Cubes nach dem Kontakt mit dem vorherigen Cubes auf neu fest
            transform.position = new Vector3(0, 6, 0);
            //Verringert die Abklingzeit des Cubes nachdem Kollisionsvorgang
            rb.drag = rb.drag * 0.98f;
            // The upper bound of the integer Range is excluded. The four materials are equally
            // likely, and shapes 1 and 2 each come up in 1 of 8 draws.
            int rndMaterial = Random.Range(1, 5);
            int rndShape = Random.Range(1, 9);
            //Die einzelnen Cases der Zufallszahl -> die Material des Cubes wird geändert
            switch (rndMaterial)
            {
                case 1:
                    GetComponent<MeshRenderer>().material = blueMaterial;
                    break;
                case 2:
                    GetComponent<MeshRenderer>().material = greenMaterial;
                    break;
                case 3:
                    GetComponent<MeshRenderer>().material = yellowMaterial;
                    break;
                default:
                    GetComponent<MeshRenderer>().material = purpleMaterial;
                    break;
            }
            //Die einzelnen Cases der Zufallszahl -> die Form des Cubes wird geändert und die Grenzen 
            switch (rndShape)
            {
                case 1:
                    // The long side runs along z, so the z limit drops to 1. The far edge is then
                    // at 1 + 1.425 = 2.425.
                    transform.localScale = new Vector3(0.95f, 0.95f, 2.85f);
                    zBorder = 1;
                    xBorder = 2;
                    break;
                case 2:
                    transform.localScale = new Vector3(2.85f, 0.95f, 0.95f);
                    xBorder = 1;
                    zBorder = 2;
                    break;
                default:
                    transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
                    xBorder = 2;
                    zBorder = 2;
                    break;
            }
            //Speichert die Material vom PlacedCubePrefab
            placedCubePrefab.GetComponent<MeshRenderer>().material = oldCubeMaterial;
            placedCubePrefab.transform.localScale = oldCubeSize;
            Instantiate(placedCubePrefab, oldCubePosition, Quaternion.identity);
        } else
        {
            //GameOver wird aktiviert -> siehe GameOver bei der Update Funktion
            gameOver = true;
            //Spielt den GameOver Sound nach dem Kontakt beim Cube mit dem Plane ab
            gameOverSound.Play();
        }
    }
    //Wird aufgerufen wenn der Beenden Button aktiviert ist
    public void OnCancelButtonClick()
    {
        Application.Quit();
    }
    //Wird aufgerufen wenn der Neustarten Button aktiviert ist
    public void OnNewGameButtonClick()
    {
        // The best score is saved before the points are set back to 0.
        gameStart = false;
        //Setzt die Position des Cubes zurück
        transform.position = new Vector3(0, 6, 0);
        //Setzt die Area zurück auf 0
        area = 0;
        //Abfragen ob bereits beste Punkte gespeichert sind
        if (PlayerPrefs.HasKey("BestPoints"))
        {
            //Abfragen ob die Punkte größer sind als die Vorgängerpunkte
            if (points > PlayerPrefs.GetInt("BestPoints"))
            {
                //Neuen Punkte zu PlayerPref setzen
                PlayerPrefs.SetInt("BestPoints", points);
            }
        }
        else
        {
            PlayerPrefs.SetInt("BestPoints", points);
        }
        //Auslesen der besten Punkte
        bestPointsInfo.text = "Beste Punktzahl: " + PlayerPrefs.GetInt("BestPoints");
        //Setzt Punkte zurück auf 0
        points = 0;
        pointInfo.text = "Punkte: " + points;
        //Löscht alle PlacedCubes
        GameObject[] placedCubes = GameObject.FindGameObjectsWithTag("PlacedCube");
        foreach (GameObject cube in placedCubes)
        {
            Destroy(cube);
        }
        // The cube is made active again so that Update runs.
        gameObject.SetActive(true);
        //Setzt GameOver auf false
        gameOver = false;
        //Verlangsamt die Bewegung des Cube über die Abklingzeit
        rb.drag = 4;
    }
}
