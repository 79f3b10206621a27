/*
 * Exposes an Entity Framework object context over three entity sets: Games, Genres and Ratings.
 * Each set is read through a query that is built on first access and then reused, and is written
 * through an Add method that uses the same set name. Every constructor passes the same default
 * container name, so the bracketed set names resolve against it.
 */
using System.Data.Objects;
using System.Data.EntityClient;

namespace XBoxGames.Data
{
    public class XBoxGamesEntities : ObjectContext
    {
        /// <summary>
        /// These stay null until the matching property is first read.
        /// </summary>
        private ObjectQuery<Game> _Games;
        private ObjectQuery<Genre> _Genres;
        private ObjectQuery<Rating> _Ratings;

        /// <summary>
        /// Takes its connection from the named configuration entry.
        /// </summary>
        public XBoxGamesEntities()
            : base("name=XBoxGamesEntities", "XBoxGamesEntities")
        {
        }

        public XBoxGamesEntities(string connectionString)
            : base(connectionString, "XBoxGamesEntities")
        {
        }

        public XBoxGamesEntities(EntityConnection connection)
            : base(connection, "XBoxGamesEntities")
        {
        }

        public ObjectQuery<Game> Games
        {
            get
            {
                // Because the query is built only once, every later read returns the same
                // ObjectQuery instance.
                if (this._Games == null)
                {
                    this._Games = base.CreateQuery<Game>("[Games]");
                }
                return this._Games;
            }
        }

        public ObjectQuery<Genre> Genres
        {
            get
            {
                if (this._Genres == null)
                {
                    this._Genres = base.CreateQuery<Genre>("[Genres]");
                }
                return this._Genres;
            }
        }

        public ObjectQuery<Rating> Ratings
        {
            get
            {
                if (this._Ratings == null)
                {
                    this._Ratings = base.CreateQuery<Rating>("[Ratings]");
                }
                return this._Ratings;
            }
        }

        /// <summary>
        /// The game is tracked as added and is inserted only when changes are saved.
        /// </summary>
        public void AddToGames(Game game)
        {
            this.AddObject("Games", game);
        }

        public void AddToGenres(Genre genre)
        {
            this.AddObject("Genres", genre);
        }

        /// <summary>
        /// The set name must match the one queried by Ratings.
        /// </summary>
        public void AddToRatings(Rating rating)
        {
            this.AddObject("Ratings", rating);
        }
    }
}
