/*
 * Reads a binary TextAsset named ResourceMapper from Resources when constructed and maps resource
 * names to Resources paths, loading an object by its mapped path on request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ResourceMapper
{
	public class Resource
	{
		public string	name;
		public string	path;
	}
	
	public const string mID = "RESOURCE_MAPPER";
	public const int mVersion = 1;
	
	public bool mDebug = false;
	
	Dictionary<string, Resource>	mResourceMapDictionary = new Dictionary<string, Resource>();
	
	public ResourceMapper()
	{
		LoadResourceMapperData();
	}
	
	/// <summary>
	/// Layout: an Int32 tag equal to mID.GetHashCode(), then an Int32 version that must equal
	/// mVersion, then an Int32 count. After that come count pairs of length-prefixed strings, path
	/// before name. A wrong tag or version logs and leaves the map empty, and a repeated name makes
	/// Dictionary.Add throw.
	/// </summary>
	void LoadResourceMapperData()
	{
		TextAsset textAsset = Resources.Load( "ResourceMapper", typeof( TextAsset ) ) as TextAsset;
		BinaryReader reader = new BinaryReader( new MemoryStream( textAsset.bytes ) );
		
		// check tag
		int fileID = reader.ReadInt32();
		if( fileID != mID.GetHashCode() )
		{
			Debug.LogError( "File ID does not match with the ID of this class! Make sure the file supplied is a valid mover file" );
			return;
		}
		
		// check Version
		int version = reader.ReadInt32();
		if( version != mVersion )
		{
			Debug.LogError( "Resource Mapper file is out of date. File version: " + version.ToString() + " . Current version: " + mVersion.ToString() + ". Restart the Unity Editor to recreate the resource mapper file." );
			return;
		}

		int count = reader.ReadInt32();
		for( int i = 0; i < count; ++i )
		{
			Resource resource = new Resource();
			
			resource.path = reader.ReadString();
			resource.name = reader.ReadString();
			
			if( mDebug == true )
			{
				Debug.Log("Loaded resource path: " + resource.path + " with name: " + resource.name );
			}
			
			mResourceMapDictionary.Add( resource.name, resource );
		}
		
		reader.Close();
	}
	
	/// <summary>
	/// An unknown name gives null, and so does a loaded object of another type through as T.
	/// </summary>
	public T GetResource<T>( string name ) where T : UnityEngine.Object
	{
		Resource resource;
		
		if( mResourceMapDictionary.TryGetValue( name, out resource ) )
		{
			return Resources.Load( resource.path ) as T;
		}
		
		return null;
	}
	
	public bool ResourceExists( string name )
	{
		return mResourceMapDictionary.ContainsKey( name );
	}
}
