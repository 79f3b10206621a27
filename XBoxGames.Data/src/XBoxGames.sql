-- Creates the XBoxGames database with the tables that XBoxGamesModel.ssdl describes.
CREATE DATABASE XBoxGames;
GO
USE XBoxGames;
GO
CREATE TABLE dbo.Genres (
    GenreID int NOT NULL CONSTRAINT PK_Genres PRIMARY KEY,
    Name nvarchar(100) NOT NULL
);
CREATE TABLE dbo.Ratings (
    RatingID int NOT NULL CONSTRAINT PK_Ratings PRIMARY KEY,
    Name nvarchar(100) NOT NULL,
    Url nvarchar(250) NOT NULL
);
CREATE TABLE dbo.Games (
    GameID int NOT NULL CONSTRAINT PK_Games PRIMARY KEY,
    Description nvarchar(max) NULL,
    Developer nvarchar(250) NULL,
    ImageUrl nvarchar(250) NULL,
    Name nvarchar(100) NOT NULL,
    Price decimal(10, 2) NULL,
    Publisher nvarchar(250) NULL,
    ReleaseDate datetime NULL,
    GenreID int NULL CONSTRAINT FK_Games_Genre_SimpleGames_Genres REFERENCES dbo.Genres (GenreID),
    RatingID int NULL CONSTRAINT FK_Games_Rating_SimpleGames_Ratings REFERENCES dbo.Ratings (RatingID)
);
GO
