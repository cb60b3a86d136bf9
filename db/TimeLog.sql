-- TimeLog: the library's error log (LogDac). MariaDB; procedure parameters carry the p_ prefix
-- that the SQL Server stand-in adds to the names SqlClient sends.

CREATE TABLE Web_Error_Log (
    log_idx         INT AUTO_INCREMENT PRIMARY KEY,
    ResultCode      INT,
    Log_Contents    TEXT,
    Log_Message     TEXT,
    Log_Category    VARCHAR(100),
    Log_Type        VARCHAR(100),
    Log_URL         VARCHAR(1000),
    Log_Post        TEXT,
    Log_Querystring TEXT,
    Log_IP          VARCHAR(50),
    regdate         DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

CREATE PROCEDURE Usp_Web_Error_Log_insert(
    IN p_ResultCode INT, IN p_Log_Contents TEXT, IN p_Log_Message TEXT, IN p_Log_Category VARCHAR(100),
    IN p_Log_Type VARCHAR(100), IN p_Log_URL VARCHAR(1000), IN p_Log_Post TEXT, IN p_Log_Querystring TEXT,
    IN p_Log_IP VARCHAR(50))
BEGIN
    INSERT INTO Web_Error_Log (ResultCode, Log_Contents, Log_Message, Log_Category, Log_Type, Log_URL, Log_Post, Log_Querystring, Log_IP)
    VALUES (p_ResultCode, p_Log_Contents, p_Log_Message, p_Log_Category, p_Log_Type, p_Log_URL, p_Log_Post, p_Log_Querystring, p_Log_IP);
END //

CREATE PROCEDURE Usp_Web_Get_Log_list(IN p_Log_URL VARCHAR(1000))
BEGIN
    SELECT log_idx, ResultCode, Log_Contents, Log_Message, Log_Category, Log_Type, Log_URL, Log_Post, Log_Querystring, Log_IP, regdate
    FROM Web_Error_Log
    WHERE Log_URL = p_Log_URL
    ORDER BY log_idx DESC;
END //

DELIMITER ;
