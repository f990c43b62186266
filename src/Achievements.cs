/*
 * Builds one achievement entry per child of oAchievementPanel, then marks as achieved each name
 * listed in oExternalFiles.sAchievementsComplete. Marking an entry shows its "Tick" child and
 * hides its "Cross" child. Other code can mark entries by name later through SetAchievment.
 * Pressing Escape while level 0 is loaded closes the achievements view through oAchvMainMenu.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievements : MonoBehaviour 
{
    [SerializeField]
	public class Achievement
	{
        
			public Achievement(GameObject a_oObject)
			{
				oObject = a_oObject;
				oTick = a_oObject.transform.FindChild( "Tick" ).gameObject;
				oCross = a_oObject.transform.FindChild( "Cross" ).gameObject;
			}

		#region Reference Variables

		public GameObject oObject;
		public GameObject oTick;
		public GameObject oCross;

		#endregion
		public bool bAchieved;
        public string PopupText = "default";
	}

	#region Variables

	public Transform oAchievementPanel;
    public ExternalFiles oExternalFiles;
    public UI_AchievementMainMenu oAchvMainMenu;

    

	#endregion

	#region List Collections

	public List< Achievement > oAchievementList = new List< Achievement >();

	#endregion

	// Update is called once per frame
	void Update () 
	{
		if( Input.GetKeyDown( KeyCode.Escape ) && Application.loadedLevel == 0 )
		{
			oAchvMainMenu.AchievementsClose();
		}
	}

	void Start()
	{
		for( int i = 0; i < oAchievementPanel.childCount; i++ )
		{
			oAchievementList.Add( new Achievement( oAchievementPanel.GetChild( i ).gameObject ) );			
		}

		for( int i = 0; i < oExternalFiles.sAchievementsComplete.Count; i++ )
		{
			SetAchievment( oExternalFiles.sAchievementsComplete[ i ] );
		}
	}

	public GameObject SetAchievment( string a_sName )
	{
		for( int i = 0; i < oAchievementList.Count; i++ )
		{
			// Matches on the child object's name and skips entries that are already achieved, so
			// marking the same name twice returns null the second time.
			if( !oAchievementList[ i ].bAchieved && oAchievementList[ i ].oObject.name == a_sName )
			{
				oAchievementList[ i ].bAchieved = true;
				oAchievementList[ i ].oTick.SetActive( true );
				oAchievementList[ i ].oCross.SetActive( false );

				return oAchievementList[ i ].oObject;
			}
		}

		// Reached for unknown names and for names already marked.
		return null;
	}
}
