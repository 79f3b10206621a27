using System;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Data.Objects.DataClasses;
using XBoxGames.Data;
using System.ComponentModel.DataAnnotations;

[assembly: EdmSchema]
[assembly: EdmRelationship("XBoxGamesModel", "FK_Games_Genre_SimpleGames_Genres", "Genres", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(XBoxGames.Data.Genre), "Games", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(XBoxGames.Data.Game))]
[assembly: EdmRelationship("XBoxGamesModel", "FK_Games_Rating_SimpleGames_Ratings", "Ratings", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(XBoxGames.Data.Rating), "Games", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(XBoxGames.Data.Game))]

namespace XBoxGames.Data
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [DataContract(IsReference=true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="XBoxGamesModel", Name="Game")]
    [MetadataTypeAttribute(typeof(GameMetadata))]
    public class Game : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Game object.
        /// </summary>
        /// <param name="gameID">Initial value of the GameID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static Game CreateGame(global::System.Int32 gameID, global::System.String name)
        {
            Game game = new Game();
            game.GameID = gameID;
            game.Name = name;
            return game;
        }

        #endregion

        #region Simple Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 GameID
        {
            get
            {
                return _GameID;
            }
            set
            {
                ReportPropertyChanging("GameID");
                _GameID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GameID");
            }
        }
        private global::System.Int32 _GameID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Description
        {
            get
            {
                return _Description;
            }
            set
            {
                ReportPropertyChanging("Description");
                _Description = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Description");
            }
        }
        private global::System.String _Description;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Developer
        {
            get
            {
                return _Developer;
            }
            set
            {
                ReportPropertyChanging("Developer");
                _Developer = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Developer");
            }
        }
        private global::System.String _Developer;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String ImageUrl
        {
            get
            {
                return _ImageUrl;
            }
            set
            {
                ReportPropertyChanging("ImageUrl");
                _ImageUrl = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ImageUrl");
            }
        }
        private global::System.String _ImageUrl;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> Price
        {
            get
            {
                return _Price;
            }
            set
            {
                ReportPropertyChanging("Price");
                _Price = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Price");
            }
        }
        private Nullable<global::System.Decimal> _Price;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Publisher
        {
            get
            {
                return _Publisher;
            }
            set
            {
                ReportPropertyChanging("Publisher");
                _Publisher = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Publisher");
            }
        }
        private global::System.String _Publisher;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> ReleaseDate
        {
            get
            {
                return _ReleaseDate;
            }
            set
            {
                ReportPropertyChanging("ReleaseDate");
                _ReleaseDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ReleaseDate");
            }
        }
        private Nullable<global::System.DateTime> _ReleaseDate;

        #endregion

    
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("XBoxGamesModel", "FK_Games_Genre_SimpleGames_Genres", "Genres")]
        public Genre OurGenre
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Genre>("XBoxGamesModel.FK_Games_Genre_SimpleGames_Genres", "Genres").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Genre>("XBoxGamesModel.FK_Games_Genre_SimpleGames_Genres", "Genres").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Genre> OurGenreReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Genre>("XBoxGamesModel.FK_Games_Genre_SimpleGames_Genres", "Genres");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Genre>("XBoxGamesModel.FK_Games_Genre_SimpleGames_Genres", "Genres", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("XBoxGamesModel", "FK_Games_Rating_SimpleGames_Ratings", "Ratings")]
        public Rating OurRating
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rating>("XBoxGamesModel.FK_Games_Rating_SimpleGames_Ratings", "Ratings").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rating>("XBoxGamesModel.FK_Games_Rating_SimpleGames_Ratings", "Ratings").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Rating> OurRatingReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rating>("XBoxGamesModel.FK_Games_Rating_SimpleGames_Ratings", "Ratings");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Rating>("XBoxGamesModel.FK_Games_Rating_SimpleGames_Ratings", "Ratings", value);
                }
            }
        }

        #endregion
    }

    public class GameMetadata
    {
        [StringLength(100)]
        [Required]
        public string Name { get; set; }

        [StringLength(250)]
        public string Developer { get; set; }

        [StringLength(250)]
        public string Publisher { get; set; }

        [Range(0d, 1000d)]
        public decimal Price { get; set; }
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [DataContract(IsReference=true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="XBoxGamesModel", Name="Genre")]
    public class Genre : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Genre object.
        /// </summary>
        /// <param name="genreID">Initial value of the GenreID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static Genre CreateGenre(global::System.Int32 genreID, global::System.String name)
        {
            Genre genre = new Genre();
            genre.GenreID = genreID;
            genre.Name = name;
            return genre;
        }

        #endregion

        #region Simple Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 GenreID
        {
            get
            {
                return _GenreID;
            }
            set
            {
                ReportPropertyChanging("GenreID");
                _GenreID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GenreID");
            }
        }
        private global::System.Int32 _GenreID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

        #endregion

    
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("XBoxGamesModel", "FK_Games_Genre_SimpleGames_Genres", "Games")]
        public EntityCollection<Game> Games
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Game>("XBoxGamesModel.FK_Games_Genre_SimpleGames_Genres", "Games");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Game>("XBoxGamesModel.FK_Games_Genre_SimpleGames_Genres", "Games", value);
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [DataContract(IsReference=true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="XBoxGamesModel", Name="Rating")]
    public class Rating : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Rating object.
        /// </summary>
        /// <param name="ratingID">Initial value of the RatingID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="url">Initial value of the Url property.</param>
        public static Rating CreateRating(global::System.Int32 ratingID, global::System.String name, global::System.String url)
        {
            Rating rating = new Rating();
            rating.RatingID = ratingID;
            rating.Name = name;
            rating.Url = url;
            return rating;
        }

        #endregion

        #region Simple Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 RatingID
        {
            get
            {
                return _RatingID;
            }
            set
            {
                ReportPropertyChanging("RatingID");
                _RatingID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RatingID");
            }
        }
        private global::System.Int32 _RatingID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Url
        {
            get
            {
                return _Url;
            }
            set
            {
                ReportPropertyChanging("Url");
                _Url = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Url");
            }
        }
        private global::System.String _Url;

        #endregion

    
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("XBoxGamesModel", "FK_Games_Rating_SimpleGames_Ratings", "Games")]
        public EntityCollection<Game> Games
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Game>("XBoxGamesModel.FK_Games_Rating_SimpleGames_Ratings", "Games");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Game>("XBoxGamesModel.FK_Games_Rating_SimpleGames_Ratings", "Games", value);
                }
            }
        }

        #endregion

    }

    #endregion

    
}
