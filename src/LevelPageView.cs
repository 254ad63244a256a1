/*
 * Slides pages of level buttons between three anchor positions. Start snaps the page holding the
 * saved current level, at 5 levels per page, to the centre, with earlier pages at left and later
 * pages at right. Next and previous move one page with LeanTween and block clicks until the
 * incoming tween completes. The arrow images reflect whether a move is possible, and only the boss
 * object matching the page index is shown. During a back-button action the boss is hidden, and it
 * is shown again if that action is cancelled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPageView : BackButtonHandleBehavior {

    public MyButton prevLevelButton;
    public MyButton nextLevelButton;

    public Transform leftPositionForHide;
    public Transform centerPositionForHide;
    public Transform rightPositionForHide;


    private Vector3 leftPosition;
    private Vector3 centerPosition;
    private Vector3 rightPosition;

    public Transform[] pages;
    public GameObject[] bossObjects;

    private int currentPage;
    private int levelCountPerPage = 5;

    private bool blockButtonClick = false;

    void Start() {
        leftPosition = leftPositionForHide.position;
        centerPosition = centerPositionForHide.position;
        rightPosition = rightPositionForHide.position;

        SetStartPage();
        UpdateButtons();
    }

    private void SetStartPage()
    {
        int currentLevel = LevelUtil.GetCurrentLevel();
        // Example: level 7 gives (7-1)/5 = 1, the second page; level 5 gives 0.
        currentPage = (currentLevel - 1) / levelCountPerPage;
        ShowPage(currentPage, currentPage);
    }

    private void ShowPage( int fromPage, int toPage )
    {
        if( fromPage == toPage )
        {
            // The snap branch places pages by currentPage rather than by the arguments.
            for( int i = 0; i < pages.Length; i++ )
            {
                Transform page = pages[i];
                if( i < currentPage )
                {
                    page.gameObject.transform.position = leftPosition;
                }
                else if( i == currentPage )
                {
                    page.gameObject.transform.position = centerPosition;
                }
                else
                {
                    page.gameObject.transform.position = rightPosition;
                }
            }
        }
        else
        {
            Transform fromPageObject = pages[ fromPage ];
            Transform toPageObject = pages[ toPage ];

            if(fromPageObject != null && toPageObject != null )
            {
                // Clicks are blocked only when both tweens start; UnBlockClick runs when the
                // incoming page lands, about 0.25 s after the start including its 0.05 s delay.
                blockButtonClick = true;
                // The outgoing page leaves to the left when moving forward and to the right when
                // moving back.
                LeanTween.move( fromPageObject.gameObject, fromPage < toPage ? leftPosition : rightPosition, 0.2f );
                LeanTween.move( toPageObject.gameObject, centerPosition, 0.2f ).setDelay( 0.05f ).setOnComplete( UnBlockClick );
            }
        }
        UpdateButtons();
        ShowBoss( toPage );
    }

    public void MoveToNextPage()
    {
        // Ignored while a slide is running or on the last page.
        if( blockButtonClick || currentPage >= pages.Length - 1 )
        {
            return;
        }
        int fromPage = currentPage;
        currentPage++;
        ShowPage( fromPage, currentPage );
        UpdateButtons();
    }

    private void TestInitializeGameStatus()
    {
        Debug.Log( "NO_RELEASE" );
        PrefUtil.GetInstance().SetLevelUnlockedTest( 30 );
        PrefUtil.GetInstance().SetCurrentLevel( 30 );
        PrefUtil.GetInstance().SetChallengeTheBossTicketPurchased();
    }

    public void MoveToPrevPage()
    {
        // Ignored while a slide is running or on the first page.
        if( blockButtonClick || currentPage <= 0 )
        {
            return;
        }
        int fromPage = currentPage;
        currentPage--;
        ShowPage( fromPage, currentPage );
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        prevLevelButton.ChangeImage( currentPage > 0 ? true : false );
        nextLevelButton.ChangeImage( currentPage < pages.Length - 1 ? true : false );
    }

    private void UnBlockClick()
    {
        blockButtonClick = false;
    }

    private void ShowBoss( int index )
    {
        for( int i = 0; i < bossObjects.Length; i++ )
        {
            GameObject obj = bossObjects[i];
            // bossObjects is indexed by page, so an index of -1 hides all of them.
            obj.SetActive( i == index ? true : false);
        }
    }
    
    /// <summary>
    /// Hides the page's boss object while the back action is handled; OnBackButtonCancelled shows
    /// it again.
    /// </summary>
    public override bool HandleBackButton()
    {
        ShowCurrentBoss(false);
        return false;
    }

    public override void OnBackButtonCancelled()
    {
        ShowCurrentBoss(true);
    }

    public void ShowCurrentBoss(bool show)
    {
        if (show)
        {
            ShowBoss(currentPage);
        }
        else
        {
            ShowBoss(-1);
        }
    }
}
